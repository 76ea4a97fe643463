/*
 * Runs HttpClient against a local TestHttpServer whose handler writes each answer, then inspects
 * the requests the server recorded. The tests cover headers, cookies and form bodies, decoding of
 * compressed responses, and which status codes are retried.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Tallerel.Net;
using Xunit;

namespace Tallerel.Tests.Net
{
    public class HttpClientTests
    {
        [Fact]
        public void GetAndPostSendTheirHeadersBodyAndCookies()
        {
            using (var server = new TestHttpServer((request, response) => TestHttpServer.Write(response, "answer to " + request.Method)))
            {
                var cookies = new CookieContainer();
                cookies.Add(new Cookie("session", "abc", "/", "127.0.0.1"));
                var client = new HttpClient { UserAgent = "TestAgent/1.0", AccessToken = "Bearer token" };

                Assert.Equal("answer to GET", HttpClient.ReadResponse(client.Get(server.Url + "rooms", cookies)));
                var post = new FormHttpPostData(new System.Collections.Generic.Dictionary<string, string> { { "name", "Oak & Elm" }, { "seats", "4" } });
                Assert.Equal("answer to POST", HttpClient.ReadResponse(client.Post(server.Url + "rooms", post)));

                var received = server.Requests.ToArray();
                Assert.Equal("/rooms", received[0].Path);
                // UserAgent and AccessToken become the User-Agent and Authorization headers, with
                // the token sent verbatim.
                Assert.Equal("TestAgent/1.0", received[0].Headers["User-Agent"]);
                Assert.Equal("Bearer token", received[0].Headers["Authorization"]);
                Assert.Equal("abc", received[0].Cookies["session"].Value);
                Assert.Equal("application/x-www-form-urlencoded", received[1].Headers["Content-Type"]);
                // Form encoding turns spaces into + and & into %26, so the value cannot split into
                // another field.
                Assert.Equal("name=Oak+%26+Elm&seats=4", received[1].Body);
                Assert.Equal("", HttpPostData.Empty.Content);
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("gzip")]
        [InlineData("deflate")]
        public void ReadResponseDecodesTheBody(string encoding)
        {
            using (var server = new TestHttpServer((request, response) =>
            {
                var body = new MemoryStream();
                // The compressing stream is disposed before ToArray so that its final block is
                // written. MemoryStream.ToArray still works after the stream is closed.
                using (var stream = encoding == "gzip" ? new GZipStream(body, CompressionMode.Compress)
                    : encoding == "deflate" ? new DeflateStream(body, CompressionMode.Compress) : (Stream)body)
                {
                    var bytes = Encoding.UTF8.GetBytes("plain text");
                    stream.Write(bytes, 0, bytes.Length);
                }
                if (encoding != null)
                {
                    // Only the compressed cases send Content-Encoding, which is what tells
                    // ReadResponse to decompress.
                    response.AddHeader("Content-Encoding", encoding);
                }
                var content = body.ToArray();
                // The content length is set before any body byte is written.
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
            }))
            {
                Assert.Equal("plain text", HttpClient.ReadResponse(new HttpClient().Get(server.Url)));
            }
        }

        [Theory]
        [InlineData(503, 3)]
        [InlineData(404, 1)]
        public void RetriesOnlyRecoverableStatuses(int status, int expectedRequests)
        {
            using (var server = new TestHttpServer((request, response) => response.StatusCode = status))
            {
                // With two retries allowed, a 503 request is sent three times in all, while a 404
                // request is sent once. The final WebException still carries the response and its
                // status.
                var exception = Assert.Throws<WebException>(() => new HttpClient { MaxNumberOfRetries = 2 }.Get(server.Url));
                Assert.Equal(status, (int)((HttpWebResponse)exception.Response).StatusCode);
                Assert.Equal(expectedRequests, server.Requests.Count);
            }
        }
    }
}
