/*
 * Decides whether a failed web request is worth retrying and holds the retry count a caller should
 * use. An exception qualifies when a WebException is found for it and either its status is one of
 * a few connection failures or the server answered 503 Service Unavailable.
 */
using System;
using System.Collections.Generic;
using System.Net;


namespace Tallerel.Net
{
    public class HttpWebRequestExecutionPolicy
    {
        private const int DEFAULT_RETRY_COUNT = 3;
        public int NumberOfRetries { get; private set; }

        public HttpWebRequestExecutionPolicy() : this(DEFAULT_RETRY_COUNT) { }
        public HttpWebRequestExecutionPolicy(int numberOfRetries)
        {
            // Zero or negative counts are rejected, so a policy always allows at least one retry.
            if (numberOfRetries < 1)
                throw new ArgumentOutOfRangeException("numberOfRetries", "must be greater than zero");
            NumberOfRetries = numberOfRetries;
        }

        /// <summary>
        /// Connection-level failures where the request may succeed on a fresh attempt.
        /// </summary>
        private static readonly HashSet<WebExceptionStatus> RetryableStatuses = new HashSet<WebExceptionStatus>
                                                                                {
                                                                                    WebExceptionStatus.ConnectionClosed,
                                                                                    WebExceptionStatus.KeepAliveFailure,
                                                                                    WebExceptionStatus.SendFailure,
                                                                                    WebExceptionStatus.ReceiveFailure,
                                                                                };

        public virtual bool IsRetryable(Exception exception)
        {
            // When no WebException is found, the result is false.
            var webexception = exception.FindInnerException<WebException>();

            // Timeouts, name resolution failures and HTTP errors other than 503 fail both checks
            // and are not retried.
            return webexception != null
                && (RetryableStatuses.Contains(webexception.Status)
                    || HasStatusCode(webexception, HttpStatusCode.ServiceUnavailable));
        }

        private bool HasStatusCode(WebException webException, HttpStatusCode statusCode)
        {
            // Response is null when no reply arrived, and a response that is not HTTP fails the
            // cast; both give false.
            var httpWebResponse = webException.Response as HttpWebResponse;

            return httpWebResponse != null && httpWebResponse.StatusCode == statusCode;
        }
    }
}
