/*
 * Disposable transaction scope with explicit commit and rollback.
 */
using System;

namespace SyreTor.Commons
{
	public interface IRepositoryTransaction : IDisposable
	{
		void Commit();
		void Rollback();
	}
}
