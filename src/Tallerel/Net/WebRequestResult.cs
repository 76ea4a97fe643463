using System;
using System.Net;

namespace Tallerel.Net
{
    /// <summary>
    /// How a request went: its status, the HTTP status code when a response came, and the
    /// exception when it failed.
    /// </summary>
    public class WebRequestResult
    {
        public WebRequestResult(HttpWebResponse response)
        {
            Status = WebRequestStatus.OK;
            StatusCode = response.StatusCode;
        }

        public WebRequestResult(Exception exception)
        {
            Status = WebRequestStatus.ERROR;
            Exception = exception;
            StatusCode = ((exception as WebException)?.Response as HttpWebResponse)?.StatusCode;
        }

        public WebRequestStatus Status { get; }

        public HttpStatusCode? StatusCode { get; }

        public Exception Exception { get; }
    }
}
