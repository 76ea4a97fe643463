/*
 * Drives the retrying executor with delegates that count their own calls and throw chosen
 * WebException statuses. Each test then checks the result object's success flag, retry count,
 * stored error and rethrow. A connection-closed status nested as an inner exception is retried up
 * to the policy's attempt limit, a receive failure is retried once before success, and a timeout
 * stops after the first call.
 */
using System;
using System.Net;
using Tallerel.Net;
using Xunit;

namespace Tallerel.Tests.Net
{
    public class HttpWebRequestExecutorTests
    {
        [Fact]
        public void RetriesRetryableFailuresUpToTheAttempts()
        {
            // The counter shows how many attempts the executor really made. With a policy of 3,
            // the expected 3 calls mean 2 retries, because the first call is not counted as a
            // retry.
            var calls = 0;
            var result = new HttpWebRequestExecutor().Execute<int>(() =>
            {
                calls++;
                // The WebException is only the inner exception, so the executor has to look past
                // the outer exception to see that this failure is retryable. Throw must still
                // rethrow the outer InvalidOperationException.
                throw new InvalidOperationException("wrapped", new WebException("closed", WebExceptionStatus.ConnectionClosed));
            }, new HttpWebRequestExecutionPolicy(3));

            Assert.Equal(3, calls);
            Assert.False(result.WasSuccess);
            Assert.Equal(2, result.NumberOfRetriesPerformed);
            Assert.Equal("wrapped", Assert.Throws<InvalidOperationException>(() => result.Throw()).Message);
        }

        [Fact]
        public void SucceedsAfterARetry()
        {
            var calls = 0;
            var result = new HttpWebRequestExecutor().Execute(() =>
            {
                if (++calls == 1)
                {
                    throw new WebException("received nothing", WebExceptionStatus.ReceiveFailure);
                }
                return "done";
            });

            Assert.True(result.WasSuccess);
            Assert.Equal("done", result.Result);
            Assert.Equal(1, result.NumberOfRetriesPerformed);
            // Throw on a successful result must not throw, or the test fails on this line.
            result.Throw();
        }

        [Fact]
        public void StopsAtOnceOnAFailureThatIsNotRetryable()
        {
            var calls = 0;
            var result = new HttpWebRequestExecutor().Execute(() =>
            {
                calls++;
                throw new WebException("timeout", WebExceptionStatus.Timeout);
            }, null);

            Assert.Equal(1, calls);
            Assert.Equal(0, result.NumberOfRetriesPerformed);
            Assert.IsType<WebException>(result.Error);
            // A policy needs at least one attempt, and the constructor rejects zero.
            Assert.Throws<ArgumentOutOfRangeException>(() => new HttpWebRequestExecutionPolicy(0));
            Assert.Throws<ArgumentNullException>(() => new HttpWebRequestExecutor().Execute(() => 1, null));
        }
    }
}
