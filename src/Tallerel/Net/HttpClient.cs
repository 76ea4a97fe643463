/*
 * Builds and sends HttpWebRequests with a shared user agent, Accept header, timeout and
 * credentials, and retries them on transient failures. Get and Post hand PerformRequest a builder
 * lambda rather than a request, because a sent HttpWebRequest cannot be sent again. Each attempt
 * therefore builds a fresh request and, for POST, writes the body again. CreateRequest applies the
 * client's settings to every request, and ReadResponse turns a returned response into text and
 * closes it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace Tallerel.Net
{
    public class HttpClient
    {
        const string DEFAULT_USER_AGENT = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; InfoPath.2)";
        const string ACCEPT = "image/jpeg, application/json, application/x-ms-application, image/gif, application/xaml+xml, image/pjpeg, application/x-ms-xbap, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-shockwave-flash, */*";

        const string HTTP_VERB_POST = "POST";
        const string HTTP_VERB_GET = "GET";

        string _userAgent;
        ICredentials _credentials;
        /// <summary>
        /// Null until set; the getter then falls back to int.MaxValue milliseconds, roughly 24.8
        /// days.
        /// </summary>
        int? _timeOutMilliseconds;

        public string AccessToken { get; set; }

        public string UserAgent
        {
            get { return _userAgent ?? DEFAULT_USER_AGENT; }
            set { _userAgent = value; }
        }

        public ICredentials Credentials
        {
            get { return _credentials ?? CredentialCache.DefaultCredentials; }
            set { _credentials = value; }
        }

        public int TimeoutMilliseconds
        {
            get { return _timeOutMilliseconds ?? int.MaxValue; }
            set { _timeOutMilliseconds = value; }
        }

        /// <summary>
        /// Extra attempts after the first: with 2, the retry branch sends a request at most three
        /// times, 100 ms apart.
        /// </summary>
        public int MaxNumberOfRetries { get; set; }

        public HttpWebResponse Get(string url)
        {
            return Get(url, null);
        }

        public HttpWebResponse Post(string url, HttpPostData postData)
        {
            return Post(url, postData, null);
        }

        public HttpWebResponse Get(string url, CookieContainer cookies)
        {
            return PerformRequest(() =>
            {
                var request = CreateRequest(url, cookies);
                request.Method = HTTP_VERB_GET;
                return request;
            }, cookies);
        }

        public HttpWebResponse Post(string url, HttpPostData postData, CookieContainer cookies)
        {
            return PerformRequest(() =>
            {
                var request = CreateRequest(url, cookies);
                request.Method = HTTP_VERB_POST;
                request.ContentType = postData.ContentType;
                // The body is encoded inside the builder, so each retry re-encodes it and
                // ContentLength always matches the bytes written.
                byte[] data = postData.GetBytes();

                request.ContentLength = data.Length;

                var requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();

                return request;
            }, cookies);
        }

        public static string ReadResponse(HttpWebResponse response)
        {
            Stream responseStream = response.GetResponseStream();

            // The body is decompressed by hand according to Content-Encoding, e.g. "gzip" wraps it
            // in a GZipStream; any other value is read as is, and the text is always decoded as
            // UTF-8.
            if (response.ContentEncoding.ToLower().Contains("gzip"))
                responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
            else if (response.ContentEncoding.ToLower().Contains("deflate"))
                responseStream = new DeflateStream(responseStream, CompressionMode.Decompress);

            using (var responseReader = new StreamReader(responseStream, Encoding.UTF8))
            {
                string result = responseReader.ReadToEnd();
                responseStream.Close();
                // The response is closed here, so the caller must not use it after this call.
                response.Close();

                return result;
            }
        }

        HttpWebResponse PerformRequest(Func<HttpWebRequest> requestBuilder, CookieContainer cookies, int retryAttempt = 0)
        {
            HttpWebRequest request = requestBuilder();
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
              // A 401 after the request was redirected (Address differs from RequestUri) is
              // answered by a fresh GET of the final address through Get, even when the original
              // was a POST; that call starts its own retry count at zero.
              if (ex.Response != null
                  && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.Unauthorized
                  && request.Address != request.RequestUri)
              {
                  ex.Response.Close();
                  return Get(request.Address.ToString(), cookies);
              }
              // Otherwise only transient errors are retried: any error response is closed to free
              // its connection, then after a 100 ms pause the builder makes a new request and
              // retryAttempt grows by one until it reaches MaxNumberOfRetries.
              if(retryAttempt < MaxNumberOfRetries && IsPotentiallyRecoverable(ex))
              {
                  ex.Response?.Close();
                  Thread.Sleep(100);                  
                  return PerformRequest(requestBuilder, cookies, retryAttempt+1);
              }
                  throw;
            }
        }

        HttpWebRequest CreateRequest(string url, CookieContainer cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);

            // PreAuthenticate lets later requests to the same URI send credentials without first
            // waiting for a challenge.
            request.PreAuthenticate = true;

            // An AccessToken, when set, is sent verbatim as the Authorization header and replaces
            // credential negotiation; otherwise the Negotiate credential for this URL is used,
            // falling back to the default credentials when none is found.
            var credential = Credentials.GetCredential(new Uri(url), "Negotiate");
            if (!String.IsNullOrEmpty(AccessToken))
                request.Headers.Add("Authorization", AccessToken);
            else
                request.Credentials = credential ?? CredentialCache.DefaultCredentials;

            request.UserAgent = UserAgent;
            request.Accept = ACCEPT;
            request.Timeout = TimeoutMilliseconds;
            if (cookies != null)
                request.CookieContainer = cookies;

            return request;
        }

        /// <summary>
        /// Counts a failure as transient when the transport status is a connection, name
        /// resolution, send, receive, pipeline, keep-alive, cancellation, timeout or unknown
        /// failure, or when the server answered 408, 429, 500, 502, 503 or 504; a ProtocolError
        /// with a 404, for example, returns false.
        /// </summary>
        static bool IsPotentiallyRecoverable(WebException webException)
        {
            if (webException.Status == WebExceptionStatus.ConnectFailure||
                 webException.Status == WebExceptionStatus.NameResolutionFailure ||
                 webException.Status == WebExceptionStatus.ProxyNameResolutionFailure ||
                 webException.Status == WebExceptionStatus.SendFailure ||
                 webException.Status == WebExceptionStatus.PipelineFailure ||
                 webException.Status == WebExceptionStatus.ConnectionClosed ||
                 webException.Status == WebExceptionStatus.KeepAliveFailure ||
                 webException.Status == WebExceptionStatus.UnknownError ||
                 webException.Status == WebExceptionStatus.ReceiveFailure ||
                 webException.Status == WebExceptionStatus.RequestCanceled ||
                 webException.Status == WebExceptionStatus.Timeout)
                return true;

            var httpWebResponse = webException.Response as HttpWebResponse;
            if (httpWebResponse != null)
            {
                if (httpWebResponse.StatusCode == HttpStatusCode.RequestTimeout ||
                    httpWebResponse.StatusCode == (HttpStatusCode)429 ||
                    httpWebResponse.StatusCode == HttpStatusCode.InternalServerError ||
                    httpWebResponse.StatusCode == HttpStatusCode.BadGateway ||
                    httpWebResponse.StatusCode == HttpStatusCode.ServiceUnavailable ||
                    httpWebResponse.StatusCode == HttpStatusCode.GatewayTimeout)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
