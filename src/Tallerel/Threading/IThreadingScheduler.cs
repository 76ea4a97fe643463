/*
 * Schedules an action to run after a delay and returns a disposable handle.
 */
using System;

namespace Tallerel.Threading
{
	public interface IThreadingScheduler
	{
		IDisposable SetTimeout(Action method, TimeSpan delay);
	}
}
