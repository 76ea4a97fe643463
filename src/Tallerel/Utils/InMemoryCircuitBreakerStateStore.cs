/*
 * Holds circuit breaker state in the fields of one instance. It starts Closed, with no exception
 * and a change time of DateTime.MinValue. Each transition stamps the change time from
 * SystemTime.UtcNow.
 */
using System;

namespace Tallerel.Utils
{
    public class InMemoryCircuitBreakerStateStore : ICircuitBreakerStateStore
    {
        private Exception _lastException;
        private CircuitBreakerStateEnum _state;

        private DateTime _lastStateChangedDateUtc;

        public CircuitBreakerStateEnum State
        {
            get
            {
                return _state;
            }
        }

        public bool IsClosed
        {
            get { return _state == CircuitBreakerStateEnum.Closed; }
        }

        public Exception LastException
        {
            get { return _lastException; }
        }

        public DateTime LastStateChangedDateUtc
        {
            get { return _lastStateChangedDateUtc; }
        }

        public void Trip(Exception ex)
        {
            _lastException = ex;
            _state = CircuitBreakerStateEnum.Open;
            _lastStateChangedDateUtc = SystemTime.UtcNow();
        }

        public void Reset()
        {
            _lastException = null;
            _state = CircuitBreakerStateEnum.Closed;
            _lastStateChangedDateUtc = SystemTime.UtcNow();
        }

        /// <summary>
        /// The last exception is kept, so calls refused during a trial still carry the failure that
        /// opened the breaker.
        /// </summary>
        public void HalfOpen()
        {
            _state = CircuitBreakerStateEnum.HalfOpen;
            _lastStateChangedDateUtc = SystemTime.UtcNow();
        }
    }
}
