/*
 * Exercises an HttpSession subclass against a local server. The first authenticated call logs in,
 * the login cookie is kept for later calls, and each call's outcome is kept in Result. Answer
 * dispatches on the path alone, so GET and POST reach the same case.
 */
using System;
using System.Linq;
using System.Net;
using Tallerel.Net;
using Xunit;

namespace Tallerel.Tests.Net
{
    public class HttpSessionTests
    {
        public class Room
        {
            public string Name { get; set; }
            public int Seats { get; set; }
        }

        /// <summary>
        /// Wraps the protected request helpers. GetRoom and Book throw on failure, while TryGetRoom
        /// and TryBook report it through their return value.
        /// </summary>
        private class BookingSession : HttpSession
        {
            private readonly string _url;

            public BookingSession(string url)
            {
                _url = url;
                UserAgent = "BookingSession";
                MaxNumberOfRetries = 1;
            }

            /// <summary>
            /// Exposes the protected cookie container so the test can inspect it after logout.
            /// </summary>
            public CookieContainer Cookies => SessionCookies;

            protected override bool DoLogin()
            {
                // Login is a bare POST whose success is whether the request completes. The cookie
                // the server sets lands in the session's container.
                return TryPerformRequest(CreatePostRequest(_url + "login", HttpPostData.Empty));
            }

            protected override bool DoLogout()
            {
                // Always reports logout as failed, and the test expects Logout to pass this result
                // on.
                return false;
            }

            public Room GetRoom(string path) => PerformAuthenticatedRequest(CreateGetRequest<Room>(_url + path));

            public bool TryGetRoom(string path, out Room room) => TryPerformAuthenticatedRequest(CreatePostRequest<Room>(_url + path, HttpPostData.Empty), out room);

            public void Book() => PerformAuthenticatedRequest(CreatePostRequest(_url + "book", HttpPostData.Empty));

            public bool TryBook(string path) => TryPerformAuthenticatedRequest(CreateGetRequest(_url + path));
        }

        private static void Answer(TestHttpServer.Received request, HttpListenerResponse response)
        {
            switch (request.Path)
            {
                case "/login":
                    response.AddHeader("Set-Cookie", "session=s1; path=/");
                    break;
                case "/rooms/1":
                    // Without the cookie the body is JSON null, so a room with values shows that
                    // the login cookie was sent.
                    TestHttpServer.Write(response, request.Cookies["session"] == null ? "null" : "{\"Name\":\"Oak\",\"Seats\":4}");
                    break;
                case "/book":
                    break;
                default:
                    // Any other path, including missing, answers 404.
                    response.StatusCode = 404;
                    break;
            }
        }

        [Fact]
        public void LogsInOnceThenRunsQueriesAndCommands()
        {
            using (var server = new TestHttpServer(Answer))
            {
                var session = new BookingSession(server.Url);
                // The first authenticated request triggers the login, and Result reflects the last
                // request made.
                var room = session.GetRoom("rooms/1");
                Assert.Equal("Oak", room.Name);
                Assert.Equal(4, room.Seats);
                Assert.True(session.IsLoggedIn);
                Assert.Equal(WebRequestStatus.OK, session.Result.Status);
                Assert.Equal(HttpStatusCode.OK, session.Result.StatusCode);

                session.Book();
                Assert.True(session.TryGetRoom("rooms/1", out room));
                Assert.Equal("Oak", room.Name);
                // Login appears only once, so later calls reuse the existing session.
                Assert.Equal(new[] { "/login", "/rooms/1", "/book", "/rooms/1" }, server.Requests.Select(x => x.Path));
                Assert.All(server.Requests, x => Assert.Equal("BookingSession", x.Headers["User-Agent"]));

                // Logout returns DoLogout's false, yet the session cookies are emptied.
                Assert.False(session.Logout());
                Assert.Empty(session.Cookies.GetCookies(new Uri(server.Url)).Cast<Cookie>());
            }
        }

        [Fact]
        public void FailuresAreKeptInResult()
        {
            using (var server = new TestHttpServer(Answer))
            {
                var session = new BookingSession(server.Url);
                // On a 404 the Try call returns false with a null room, and Result keeps the error
                // status, the HTTP code and the WebException.
                Assert.False(session.TryGetRoom("missing", out var room));
                Assert.Null(room);
                Assert.Equal(WebRequestStatus.ERROR, session.Result.Status);
                Assert.Equal(HttpStatusCode.NotFound, session.Result.StatusCode);
                Assert.IsType<WebException>(session.Result.Exception);

                Assert.False(session.TryBook("missing"));
                Assert.Equal(HttpStatusCode.NotFound, session.Result.StatusCode);
                // The same session recovers after a failure: a later successful call resets Result
                // to OK.
                Assert.True(session.TryBook("book"));
                Assert.Equal(WebRequestStatus.OK, session.Result.Status);
            }
        }
    }
}
