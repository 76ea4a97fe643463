/*
 * Creates IRepository instances.
 */
using System.Data.Linq;

namespace SyreTor.Commons.Repository
{
	public interface IRepositoryFactory
	{
		IRepository Create();
	}
}
