/*
 * Runs a function and, if it throws, runs it again up to a given number of retries, optionally
 * waiting between attempts. The static methods check the arguments and build a one-use executor.
 * The exception from the final attempt reaches the caller.
 */
using System;
using Tallerel.Threading;

namespace Tallerel.Utils
{
    public class Executor<TResult>
    {
        private readonly Func<TResult> _func;
        private readonly int _retryCount;
        private readonly TimeSpan _delay;

        private Executor(Func<TResult> func, int retryCount, TimeSpan delay)
        {
            _func = func;
            _retryCount = retryCount;
            _delay = delay;
        }

        public TResult Execute()
        {
            // Counts one first attempt plus the retries, so Retry(2, ...) calls the function at
            // most three times.
            int tries = _retryCount + 1;
            while (tries > 0)
            {
                tries--;
                try
                {
                    return _func();
                }
                catch
                {
                    // The last failure is rethrown unchanged, and no delay follows it.
                    if (tries == 0)
                        throw;

                    // A zero delay, the default, retries at once.
                    if (_delay > TimeSpan.Zero)
                        Delay.Wait(_delay);
                }
            }
            return default(TResult);
        }

        public static TResult Execute(Func<TResult> func)
        {
            return Retry(0, func);
        }

        public static TResult Retry(int numberOfRetries, Func<TResult> func)
        {
            return Retry(numberOfRetries, TimeSpan.Zero, func);
        }

        public static TResult Retry(int numberOfRetries, TimeSpan delay, Func<TResult> func)
        {
            if (numberOfRetries < 0)
            {
                throw new ArgumentOutOfRangeException("numberOfRetries", "Must be a positive integer.");
            }
            if (delay < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("delay", "Must be a positive delay.");
            }
            var executor = new Executor<TResult>(func, numberOfRetries, delay);
            return executor.Execute();
        }
    }
}
