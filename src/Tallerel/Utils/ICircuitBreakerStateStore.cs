/*
 * Holds circuit breaker state: Trip takes the exception, Reset and HalfOpen change the state, and
 * the time of the last change is kept in UTC.
 */
using System;

namespace Tallerel.Utils
{
	public interface ICircuitBreakerStateStore
	{
		CircuitBreakerStateEnum State { get; }
		Exception LastException { get; }
		DateTime LastStateChangedDateUtc { get; }
		void Trip(Exception ex);
		void Reset();
		void HalfOpen();
		bool IsClosed { get; }
	}
}
