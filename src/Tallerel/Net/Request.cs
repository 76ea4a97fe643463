using System.Net;

namespace Tallerel.Net
{
    /// <summary>
    /// A request to a url with the session's cookies; Result tells how it went.
    /// </summary>
    public abstract class Request
    {
        private readonly string _userAgent;
        private readonly ICredentials _credentials;

        protected Request(CookieContainer cookies, string url, string userAgent, ICredentials credentials)
        {
            Cookies = cookies;
            Url = url;
            _userAgent = userAgent;
            _credentials = credentials;
        }

        public string Url { get; }

        public CookieContainer Cookies { get; }

        public int MaxNumberOfRetries { get; set; }

        public WebRequestResult Result { get; protected set; }

        /// <summary>
        /// A client with this request's user agent, credentials and retry count.
        /// </summary>
        protected HttpClient HttpClient
        {
            get
            {
                return new HttpClient
                {
                    UserAgent = _userAgent,
                    Credentials = _credentials,
                    MaxNumberOfRetries = MaxNumberOfRetries
                };
            }
        }

        protected abstract HttpWebResponse PerformRequest();
    }
}
