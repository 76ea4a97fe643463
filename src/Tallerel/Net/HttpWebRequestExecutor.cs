/*
 * Runs a caller-supplied action under a retry policy and reports the outcome, timing and retry
 * count instead of throwing. Each Execute call creates a fresh HttpWebRequestExecutionState. That
 * state repeats the action while its remaining count stays positive, spending one for each
 * retryable exception and dropping to zero on any other. The result types carry either the value
 * or the last exception, which Throw rethrows on demand.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;

namespace Tallerel.Net
{
    public class HttpWebRequestExecutor
    {
        public static readonly HttpWebRequestExecutionPolicy DefaultExecutionPolicy = new HttpWebRequestExecutionPolicy();

        public HttpWebRequestExecutionResult Execute(Action action)
        {
            return Execute(action, DefaultExecutionPolicy);
        }

        public HttpWebRequestExecutionResult Execute(Action action, HttpWebRequestExecutionPolicy policy)
        {
            // we'll reuse the code by boxing the void action into a valued function

            Func<int> valuedAction = () => { action(); return 1; };

            // Unlike the generic overload, a null policy here falls back to the default, and
            // WithoutResult drops the dummy value while keeping the error and statistics.
            return Execute(valuedAction, policy ?? DefaultExecutionPolicy).WithoutResult();
        }

        public HttpWebRequestExecutionResult<T> Execute<T>(Func<T> action)
        {
            return Execute(action, DefaultExecutionPolicy);
        }

        public HttpWebRequestExecutionResult<T> Execute<T>(Func<T> action, HttpWebRequestExecutionPolicy policy)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            if (policy == null)
            {
                throw new ArgumentNullException("policy");
            }
            return HttpWebRequestExecutionState.InitializeFrom(policy).Execute(action);
        }

        class HttpWebRequestExecutionState
        {
            HttpWebRequestExecutionState(HttpWebRequestExecutionPolicy policy)
            {
                _policy = policy;
                // NumberOfRetries is the total number of calls allowed: with 3, an action that
                // keeps failing with retryable errors runs three times.
                _remainingRetryCount = policy.NumberOfRetries;
            }

            public static HttpWebRequestExecutionState InitializeFrom(HttpWebRequestExecutionPolicy policy)
            {
                return new HttpWebRequestExecutionState(policy);
            }

            bool ShouldExecute
            {
                get { return _remainingRetryCount > 0; }
            }

            internal HttpWebRequestExecutionResult<T> Execute<T>(Func<T> action)
            {
                _requestStart = SystemTime.UtcNow();

                // Example with 3 allowed: two retryable failures then a success give _requestCount
                // 3 and NumberOfRetriesPerformed 2; a non-retryable failure on the first call ends
                // the loop with the count at 1.
                while (ShouldExecute)
                {
                    try
                    {
                        var result = action();
                        _requestCount++;
                        return CreateResult(result);
                    }
                    catch (Exception ex)
                    {
                        Observe(ex);
                        _requestCount++;
                    }
                }

                return ErrorResult<T>();
            }

            void Observe(Exception exception)
            {
                // Only the latest exception is kept, so an error result reports the final failure.
                _observedError = exception;
                if (_policy.IsRetryable(exception))
                {
                    _remainingRetryCount--;
                }
                else
                {
                    _remainingRetryCount = 0;
                }
            }

            HttpWebRequestExecutionResult<T> CreateResult<T>(T value)
            {
                var result = new HttpWebRequestExecutionResult<T>(value);
                ApplyStatistics(result);
                return result;
            }

            HttpWebRequestExecutionResult<T> ErrorResult<T>()
            {
                var result = new HttpWebRequestExecutionResult<T>(_observedError);
                ApplyStatistics(result);
                return result;
            }

            /// <summary>
            /// Both result kinds get the same statistics; the request count includes the final
            /// call, so one less is the number of retries.
            /// </summary>
            void ApplyStatistics<T>(HttpWebRequestExecutionResult<T> result)
            {
                result.RequestStart = _requestStart;
                result.RequestEnd = SystemTime.UtcNow();
                result.NumberOfRetriesPerformed = _requestCount - 1;
            }

            readonly HttpWebRequestExecutionPolicy _policy;
            int _remainingRetryCount;
            Exception _observedError;
            DateTime _requestStart;
            int _requestCount;
        }
    }

    public class HttpWebRequestExecutionResult
    {
        public bool WasSuccess
        {
            // Success means only that no error was stored, so a successful result may still hold a
            // null or default value.
            get { return Error == null; }
        }

        public Exception Error { get; internal set; }
        public DateTime RequestStart { get; internal set; }
        public DateTime RequestEnd { get; internal set; }
        public int NumberOfRetriesPerformed { get; internal set; }

        public HttpWebRequestExecutionResult()
        {

        }

        public HttpWebRequestExecutionResult(Exception error)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }
            Error = error;
        }

        public void Throw()
        {
            if (WasSuccess)
            {
                return;
            }

            // ExceptionDispatchInfo rethrows the stored exception with its original stack trace
            // instead of resetting it.
            ExceptionDispatchInfo.Capture(Error).Throw();
        }
    }

    public class HttpWebRequestExecutionResult<T> : HttpWebRequestExecutionResult
    {
        public T Result { get; private set; }

        public HttpWebRequestExecutionResult(T result)
        {
            Result = result;
        }

        public HttpWebRequestExecutionResult(Exception error)
            : base(error)
        {

        }

        /// <summary>
        /// Copies everything but the value into the non-generic type returned by Execute(Action).
        /// </summary>
        internal HttpWebRequestExecutionResult WithoutResult()
        {
            return new HttpWebRequestExecutionResult
            {
                Error = Error,
                RequestStart = RequestStart,
                RequestEnd = RequestEnd,
                NumberOfRetriesPerformed = NumberOfRetriesPerformed
            };
        }
    }
}
