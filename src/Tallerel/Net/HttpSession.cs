/*
 * Base for a logged-in conversation with a server: subclasses implement DoLogin and DoLogout and
 * build requests through the Create methods, which share one cookie container, user agent,
 * credentials and retry count. The authenticated Perform methods log in on first use. Every
 * Perform copies the request's Result into the session's Result, even when the request throws, and
 * the Try variants turn any exception into a false return.
 */
using System;
using System.Net;

namespace Tallerel.Net
{
    public abstract class HttpSession
    {
        /// <summary>
        /// Replaced by a fresh instance on each Login and reset by disposal, so it reads true only
        /// while DoLogin runs.
        /// </summary>
        private LoggingIn _loggingIn;
        private ICredentials _credentials;

        protected HttpSession() : this(new CookieContainer())
        {
        }

        protected HttpSession(CookieContainer sessionCookies)
        {
            if (sessionCookies == null)
            {
                throw new ArgumentNullException("sessionCookies");
            }

            SessionCookies = sessionCookies;

            _loggingIn = new LoggingIn(false);
        }

        protected abstract bool DoLogin();

        protected abstract bool DoLogout();

        public WebRequestResult Result { get; protected set; }

        public bool IsLoggedIn { get; private set; }

        public string UserAgent { get; protected set; }

        protected CookieContainer SessionCookies { get; private set; }

        protected int MaxNumberOfRetries { get; set; }

        protected ICredentials Credentials
        {
            // Falls back to the default network credentials, the current security context, when
            // none were set.
            get => _credentials ?? CredentialCache.DefaultNetworkCredentials;
            set => _credentials = value;
        }

        private bool IsPerformingLogin => _loggingIn.IsLoggingIn;

        public bool Login()
        {
            if (IsLoggedIn)
            {
                return true;
            }

            // While DoLogin runs, IsPerformingLogin is true, so authenticated requests made from
            // inside DoLogin skip calling Login instead of recursing; the using block clears the
            // flag even if DoLogin throws.
            using (_loggingIn = new LoggingIn())
            {
                IsLoggedIn = DoLogin();
            }

            return IsLoggedIn;
        }

        public bool Logout()
        {
            IsLoggedIn = DoLogout();

            // DoLogout returns whether the session is still logged in; on false the cookies are
            // replaced so later requests start without the old session, though requests created
            // earlier keep the old container.
            if (!IsLoggedIn)
            {
                SessionCookies = CreateCookieContainer();
            }

            return IsLoggedIn;
        }

        protected T PerformAuthenticatedRequest<T>(QueryRequest<T> request)
        {
            // When login fails the request is not sent and default(T) comes back, e.g. null for a
            // reference type.
            if (IsPerformingLogin || Login())
            {
                return PerformRequest(request);
            }

            return default;
        }

        protected T PerformRequest<T>(QueryRequest<T> request)
        {
            try
            {
                return request.Perform();
            }
            finally
            {
                // Copied in finally so Result reflects a failed request too; CommandRequest sets
                // its Result before rethrowing.
                Result = request.Result;
            }
        }

        protected void PerformAuthenticatedRequest(CommandRequest request)
        {
            if (IsPerformingLogin || Login())
            {
                PerformRequest(request);
            }
        }

        protected void PerformRequest(CommandRequest request)
        {
            try
            {
                request.Perform();
            }
            finally
            {
                Result = request.Result;
            }
        }

        protected bool TryPerformAuthenticatedRequest<T>(QueryRequest<T> request, out T result)
        {
            return TryPerform(() => PerformAuthenticatedRequest(request), out result);
        }

        protected bool TryPerformRequest<T>(QueryRequest<T> request, out T result)
        {
            return TryPerform(() => PerformRequest(request), out result);
        }

        protected bool TryPerformAuthenticatedRequest(CommandRequest request)
        {
            return TryPerform(() => PerformAuthenticatedRequest(request));
        }

        protected bool TryPerformRequest(CommandRequest request)
        {
            return TryPerform(() => PerformRequest(request));
        }

        protected QueryRequest<T> CreatePostRequest<T>(string url, HttpPostData data)
        {
            var request = QueryRequest<T>.CreatePost<T>(SessionCookies, url, data, UserAgent, Credentials);
            // Each request takes the session's retry count at creation, so changing
            // MaxNumberOfRetries later affects only new requests.
            request.MaxNumberOfRetries = MaxNumberOfRetries;
            return request;
        }

        protected QueryRequest<T> CreateGetRequest<T>(string url)
        {
            var request = QueryRequest<T>.CreateGet<T>(SessionCookies, url, UserAgent, Credentials);
            request.MaxNumberOfRetries = MaxNumberOfRetries;
            return request;
        }

        protected CommandRequest CreatePostRequest(string url, HttpPostData data)
        {
            var request = CommandRequest.CreatePost(SessionCookies, url, data, UserAgent, Credentials);
            request.MaxNumberOfRetries = MaxNumberOfRetries;
            return request;
        }

        protected CommandRequest CreateGetRequest(string url)
        {
            var request = CommandRequest.CreateGet(SessionCookies, url, UserAgent, Credentials);
            request.MaxNumberOfRetries = MaxNumberOfRetries;
            return request;
        }

        protected virtual CookieContainer CreateCookieContainer()
        {
            return new CookieContainer();
        }

        /// <summary>
        /// Catches every exception, so a failed call yields false and default(T), and the error is
        /// left for the caller to find in Result.
        /// </summary>
        private static bool TryPerform<T>(Func<T> operation, out T result)
        {
            try
            {
                result = operation();

                return true;
            }
            catch (Exception)
            {
                result = default;
                return false;
            }
        }

        private static bool TryPerform(Action operation)
        {
            try
            {
                operation();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private class LoggingIn : IDisposable
        {
            public LoggingIn() : this(true)
            {
            }

            public LoggingIn(bool isLoggingIn)
            {
                IsLoggingIn = isLoggingIn;
            }

            public bool IsLoggingIn { get; private set; }

            public void Dispose()
            {
                IsLoggingIn = false;
            }
        }
    }
}
