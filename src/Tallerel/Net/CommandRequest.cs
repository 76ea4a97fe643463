/*
 * Sends a GET or POST whose response body is never read and keeps the outcome in Result. The
 * static factories return private subclasses that override PerformRequest to pass the URL, the
 * cookies and, for POST, the body to the inherited HttpClient member. Perform runs that call and
 * records either the response or the exception.
 */
using System;
using System.IO.Compression;
using System.Net;
using System.Runtime.ExceptionServices;

namespace Tallerel.Net
{
    public abstract class CommandRequest : Request
    {
        protected CommandRequest(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
            : base(cookies, url, userAgent, credentials)
        {
        }

        public void Perform()
        {
            try
            {
                // The response is closed here: a command reads nothing from it, and an open
                // response holds its connection.
                using (var response = PerformRequest())
                {
                    Result = new WebRequestResult(response);
                }
            }
            catch (Exception exception)
            {
                // Result is recorded before rethrowing so that callers such as
                // HttpSession.PerformRequest can copy the failure in their finally block; a bare
                // throw keeps the original stack trace.
                Result = new WebRequestResult(exception);

                throw;
            }
        }

        internal static CommandRequest CreatePost(CookieContainer cookies, string url, HttpPostData postData, string userAgent, ICredentials credentials)
        {
            return new PostRequest(cookies, url, postData, userAgent, credentials);
        }

        internal static CommandRequest CreateGet(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
        {
            return new GetRequest(cookies, url, userAgent, credentials);
        }

        class GetRequest : CommandRequest
        {
            public GetRequest(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
                : base(cookies, url, userAgent, credentials)
            {
            }

            protected override HttpWebResponse PerformRequest()
            {
                return HttpClient.Get(Url, Cookies);
            }
        }

        class PostRequest : CommandRequest
        {
            public PostRequest(CookieContainer cookies, string url, HttpPostData data, string userAgent, ICredentials credentials)
                : base(cookies, url, userAgent, credentials)
            {
                // The body is held here and serialised only when PerformRequest runs, so each
                // retry in HttpClient.Post encodes it again.
                Data = data;
            }

            public HttpPostData Data { get; protected set; }

            protected override HttpWebResponse PerformRequest()
            {
                return HttpClient.Post(Url, Data, Cookies);
            }
        }
    }
}
