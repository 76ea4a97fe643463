/*
 * Returns a repository, with an out flag saying whether it is ambient.
 */
using System;
using System.Data.Linq;

namespace SyreTor.Commons.Repository
{
	public interface IRepositoryProvider
	{
		IRepository GetRepository(out Boolean isAmbient);
	}
}
