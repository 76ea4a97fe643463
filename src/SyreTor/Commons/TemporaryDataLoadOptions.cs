/*
 * Disposable base; subclasses decide what EagerLoad<T> does, and disposing does nothing here.
 */
using System;

namespace SyreTor.Commons
{
	public abstract class TemporaryDataLoadOptions : IDisposable
	{
		public abstract void EagerLoad<T>();

		public virtual void Dispose() { }
	}
}
