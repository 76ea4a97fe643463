/*
 * Runs callers' actions through a breaker whose state lives in an ICircuitBreakerStateStore, by
 * default an in-memory one. While closed, an action runs directly, and a failure for which
 * ShouldTripOn is true opens the breaker. While open, calls are refused with
 * CircuitBreakerOpenException until the wait time has passed since the last state change. After
 * that, one caller at a time runs a trial that closes the breaker on success or opens it again on
 * failure.
 */
using System;

namespace Tallerel.Utils
{
    public class CircuitBreaker
    {
        /// <summary>
        /// Guards only this instance's trial runs; other breaker instances sharing the same store
        /// use their own lock.
        /// </summary>
        private readonly object _halfOpenSyncObject = new object();
        private readonly ICircuitBreakerStateStore _stateStore;

        private readonly TimeSpan _halfOpenWaitTime;

        public CircuitBreaker(TimeSpan halfOpenWaitTime) : this (new InMemoryCircuitBreakerStateStore(), halfOpenWaitTime)
        {
        }

        public CircuitBreaker(ICircuitBreakerStateStore stateStore, TimeSpan halfOpenWaitTime)
        {
            if (stateStore == null) throw new ArgumentNullException("stateStore");
            if (halfOpenWaitTime <= TimeSpan.Zero) throw new ArgumentOutOfRangeException("halfOpenWaitTime", "must a positive value");

            _stateStore = stateStore;
            _halfOpenWaitTime = halfOpenWaitTime;
        }

        public bool IsClosed
        {
            get { return _stateStore.IsClosed; }
        }

        public bool IsOpen
        {
            get { return !IsClosed; }
        }

        public T ExecuteAction<T>(Func<T> action)
        {
            if (IsOpen)
            {
                // The comparison is strict: with a 30-second wait, a call exactly 30 seconds after
                // the last change is still refused.
                if (_stateStore.LastStateChangedDateUtc + _halfOpenWaitTime < DateTime.UtcNow)
                {
                    bool lockTaken = false;
                    try
                    {
                        // TryEnter does not block, so callers arriving while a trial runs fall
                        // through to the open exception instead of waiting.
                        System.Threading.Monitor.TryEnter(_halfOpenSyncObject, ref lockTaken);
                        if (lockTaken)
                        {
                            // HalfOpen restamps the change time and leaves IsClosed false, so
                            // other callers keep getting the open exception during the trial.
                            _stateStore.HalfOpen();
                            var result = action();
                            _stateStore.Reset();
                            return result;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed trial trips the breaker regardless of ShouldTripOn, which
                        // restarts the wait.
                        _stateStore.Trip(ex);
                        throw;
                    }
                    finally
                    {
                        if (lockTaken)
                            System.Threading.Monitor.Exit(_halfOpenSyncObject);
                    }
                }

                throw new CircuitBreakerOpenException(_stateStore.LastException);
            }

            try
            {
                return action();
            }
            catch (Exception ex)
            {
                if (ShouldTripOn(ex))
                    _stateStore.Trip(ex);

                throw;
            }
        }

        /// <summary>
        /// Override this to let some exceptions pass through without opening the breaker; the
        /// half-open trial does not consult it.
        /// </summary>
        protected virtual bool ShouldTripOn(Exception ex)
        {
            return true;
        }
    }
}
