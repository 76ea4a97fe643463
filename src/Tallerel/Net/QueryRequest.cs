/*
 * Sends a GET or POST through HttpClient and deserializes the response body as JSON into T. The
 * static factories choose a nested subclass, which supplies only PerformRequest. Perform records a
 * WebRequestResult whether the call succeeds or fails.
 */
using System;
using System.Net;
using Tallerel.Serialization;

namespace Tallerel.Net
{
    /// <summary>
    /// A request whose response carries a T as JSON.
    /// </summary>
    public abstract class QueryRequest<T> : Request
    {
        protected QueryRequest(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
            : base(cookies, url, userAgent, credentials)
        {
        }

        public T Perform()
        {
            try
            {
                var response = PerformRequest();

                // Result is set before the body is read, so a failure in reading or deserializing
                // replaces it with the exception below.
                Result = new WebRequestResult(response);

                // ReadResponse closes the response after reading it, so the response is consumed
                // here.
                return Serializer.JsonDeserialize<T>(HttpClient.ReadResponse(response));
            }
            catch (Exception exception)
            {
                Result = new WebRequestResult(exception);

                // The exception is rethrown after being stored, so callers both see it and can
                // read it from Result.
                throw;
            }
        }

        internal static QueryRequest<TResult> CreatePost<TResult>(CookieContainer cookies, string url, HttpPostData postData, string userAgent, ICredentials credentials)
        {
            // The new object's type depends only on TResult, not on the class's own T.
            return new QueryRequest<TResult>.PostRequest(cookies, url, postData, userAgent, credentials);
        }

        internal static QueryRequest<TResult> CreateGet<TResult>(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
        {
            return new QueryRequest<TResult>.GetRequest(cookies, url, userAgent, credentials);
        }

        class GetRequest : QueryRequest<T>
        {
            public GetRequest(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
                : base(cookies, url, userAgent, credentials)
            {
            }

            protected override HttpWebResponse PerformRequest()
            {
                // The shared cookie container is passed on, so cookies from the response are kept
                // for later requests.
                return HttpClient.Get(Url, Cookies);
            }
        }

        class PostRequest : QueryRequest<T>
        {
            public PostRequest(CookieContainer cookies, string url, HttpPostData data, string userAgent, ICredentials credentials)
                : base(cookies, url, userAgent, credentials)
            {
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
