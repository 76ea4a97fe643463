/*
 * Hosts a loopback HTTP endpoint for tests. The constructor picks a free port, starts an
 * HttpListener on it and starts a background thread that serves requests one at a time. Each
 * request is read fully into a Received snapshot and queued in Requests, then handed with its
 * response to the caller's handler. The response is closed afterwards whatever the handler does.
 * Dispose stops the listener, which makes the blocked GetContext throw and so ends the serving
 * loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tallerel.Tests.Net
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that records each request and answers through the handler.
    /// </summary>
    public class TestHttpServer : IDisposable
    {
        public class Received
        {
            public string Method;
            public string Path;
            public WebHeaderCollection Headers;
            public string Body;
            public CookieCollection Cookies;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Action<Received, HttpListenerResponse> _handler;
        private readonly Thread _thread;

        public readonly ConcurrentQueue<Received> Requests = new ConcurrentQueue<Received>();
        public readonly string Url;

        public TestHttpServer(Action<Received, HttpListenerResponse> handler)
        {
            // Binding a TcpListener to port 0 lets the operating system assign a free port. The
            // probe is stopped at once so that HttpListener can claim the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // HttpListener only accepts prefixes that end with a slash, which is why the URL ends
            // in '/'.
            Url = "http://127.0.0.1:" + port + "/";
            _handler = handler;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // A background thread does not keep the process alive, so an undisposed server does
            // not hold the test run open.
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Stop or Close has run. Returning here is how Dispose
                    // ends the thread.
                    return;
                }
                var request = context.Request;
                // The body is read to the end before the handler runs, so the handler and later
                // assertions both see the full text.
                var received = new Received
                {
                    Method = request.HttpMethod,
                    Path = request.Url.AbsolutePath,
                    Headers = (WebHeaderCollection)request.Headers,
                    Body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd(),
                    Cookies = request.Cookies,
                };
                // The request is queued before the handler runs, so it is recorded even if the
                // handler throws.
                Requests.Enqueue(received);
                try
                {
                    _handler(received, context.Response);
                }
                finally
                {
                    // Closing in finally sends the response and releases the connection even when
                    // the handler throws.
                    context.Response.Close();
                }
            }
        }

        public static void Write(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            // Setting ContentLength64 before writing makes HttpListener send a fixed-length body
            // instead of a chunked one.
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
