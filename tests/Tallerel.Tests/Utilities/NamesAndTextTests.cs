/*
 * Exercises the name, address, domain, URL, request-context, file path, byte, exception and code
 * generation helpers by feeding each one fixed inputs and asserting exact outputs, including which
 * inputs must be refused and with what exception type. The test methods share no data. The only
 * global state touched is HttpContext.Current, which one test sets and then clears in a finally
 * block. The nested Worker and Handler classes let an HttpContext be built without a web server,
 * and RoomGenerator is a minimal generator subclass whose output is compared character by
 * character.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using SyreTor;
using SyreTor.Commons;
using Tallerel.Codegen;
using Tallerel.Utils;
using Xunit;

namespace Tallerel.Tests.Utilities
{
    public class NamesAndTextTests
    {
        /// <summary>
        /// Each row gives raw text and the expected first name, last name and initials. The rows
        /// require surrounding whitespace and quotes to be stripped, a comma form with the surname
        /// first to be reordered, and an address's local part to be split on dots and capitalised.
        /// Trailing bracketed, parenthesised or slash-separated parts must be ignored. A two-word
        /// first name yields one initial per word, so the second row gives three letters.
        /// </summary>
        [Theory]
        [InlineData("John Smith", "John", "Smith", "JS")]
        [InlineData("  \"Smith, John Paul\" ", "John Paul", "Smith", "JPS")]
        [InlineData("john.smith@example.com", "John", "Smith", "JS")]
        [InlineData("Ann Lee [IT] (Contractor)", "Ann", "Lee", "AL")]
        [InlineData("Ann Lee/Sales/Oslo", "Ann", "Lee", "AL")]
        public void PersonNameParses(string text, string first, string last, string initials)
        {
            var name = PersonName.Parse(text);
            Assert.Equal(first, name.FirstName);
            Assert.Equal(last, name.LastName);
            Assert.Equal(initials, name.InitialsString);
            // FullName must be first and last joined by exactly one space, so none of the original
            // punctuation or quoting survives into it.
            Assert.Equal(first + " " + last, name.FullName);
        }

        [Fact]
        public void PersonNameRefusals()
        {
            // Parse refuses three inputs with FormatException: a single word, an address whose
            // local part ends in a dot, and an empty quoted string.
            Assert.Throws<FormatException>(() => PersonName.Parse("John"));
            Assert.Throws<FormatException>(() => PersonName.Parse("john.@example.com"));
            Assert.Throws<FormatException>(() => PersonName.Parse("\"\""));
            // TryParse returns false on the same kind of input instead of throwing, and leaves the
            // out value null. Two letters per part are enough for it to succeed.
            Assert.False(PersonName.TryParse("", out var name));
            Assert.False(PersonName.TryParse("john", out name));
            Assert.Null(name);
            Assert.True(PersonName.TryParse("Jo Ko", out name));
        }

        [Fact]
        public void EmailExtractor()
        {
            // A three-part local part gives a two-word first name and a one-word last name. The
            // hyphenated first domain label becomes a capitalised two-word company, and the
            // country suffix labels are dropped.
            var extractor = new EmailExtractorUtility("mary.ann.lee@big-rooms.co.uk");
            Assert.Equal("Mary Ann Lee", extractor.Name);
            Assert.Equal("Mary Ann", extractor.Firstname);
            Assert.Equal("Lee", extractor.Lastname);
            Assert.Equal("Big Rooms", extractor.Company);

            var plain = new EmailExtractorUtility("bob@rooms.com");
            Assert.Equal("Bob", plain.Firstname);
            // With a single-word local part the last name is the empty string, not null.
            Assert.Equal("", plain.Lastname);
            Assert.Equal("Rooms", plain.Company);

            // Null and blank input are told apart: null gives ArgumentNullException and blank
            // gives ArgumentException. Text without an at sign, and a host without a dot, fail
            // with exactly Exception, because Assert.Throws matches the exact type and not
            // subclasses.
            Assert.Throws<ArgumentNullException>(() => new EmailExtractorUtility(null));
            Assert.Throws<ArgumentException>(() => new EmailExtractorUtility(" "));
            Assert.Throws<Exception>(() => new EmailExtractorUtility("not an address"));
            Assert.Throws<Exception>(() => new EmailExtractorUtility("bob@localhost"));
        }

        [Fact]
        public void DomainNames()
        {
            // Entries are trimmed and sorted into valid and invalid lists, each kept in input
            // order. An IPv4 address and a name containing a space count as invalid.
            var domains = DomainNameCollection.ParseFromSemiColonSeparatedString(" rooms.example ; 10.0.0.1;bad domain;Other.example");
            Assert.Equal(new[] { "rooms.example", "Other.example" }, domains.ValidNames);
            Assert.Equal(new[] { "10.0.0.1", "bad domain" }, domains.InvalidNames);
            Assert.True(domains.HasInvalidNames);
            // Contains compares against the valid names without regard to case. It throws
            // FormatException when the queried name would itself be invalid.
            Assert.True(domains.Contains("other.EXAMPLE"));
            Assert.False(domains.Contains("third.example"));
            Assert.Throws<FormatException>(() => domains.Contains("10.0.0.1"));
            // Serialising writes only the valid names, joined by bare semicolons.
            Assert.Equal("rooms.example;Other.example", domains.ToSemiColonSeparatedString());

            // A lone asterisk takes over: the collection enumerates as just the wildcard, the
            // other names are listed as invalid, and Contains accepts any name.
            var wildcard = DomainNameCollection.ParseFromSemiColonSeparatedString("a.example;*;b.example");
            Assert.Equal(new[] { "*" }, wildcard);
            Assert.Equal(new[] { "a.example", "b.example" }, wildcard.InvalidNames);
            Assert.True(wildcard.Contains("anything.example"));
            Assert.Throws<ArgumentNullException>(() => DomainNameValidator.IsValid(null));
        }

        [Fact]
        public void UrlsAndUris()
        {
            // Combine leaves exactly one slash between segments whatever slashes they carry, keeps
            // relative paths relative, and skips an empty first segment.
            Assert.Equal("http://rooms.example/api/rooms", Url.Combine("http://rooms.example/", "/api/", "rooms"));
            Assert.Equal("a/b/c/d", Url.Combine("a", "b", "c", "d"));
            Assert.Equal("b", Url.Combine("", "b"));

            // GetNakedDomain drops the first label of this three-label host. Contains matches the
            // URI text, including its path and query, without regard to case, and succeeds if any
            // one argument matches.
            var uri = new Uri("https://admin.rooms.example/Book?x=1");
            Assert.Equal("rooms.example", uri.GetNakedDomain());
            Assert.True(uri.Contains("BOOK"));
            Assert.True(uri.Contains("none", "x=1"));
            Assert.False(uri.IsHostIpAddress());
            Assert.True(new Uri("http://127.0.0.1/").IsHostIpAddress());
        }

        /// <summary>
        /// Fakes a request for a page with a query string, rooted at the temp folder, so
        /// HttpContext can be constructed outside a hosting environment. The server name is
        /// overridden so host lookups see a subdomain.
        /// </summary>
        private class Worker : SimpleWorkerRequest
        {
            public Worker() : base("/", Path.GetTempPath(), "book.aspx", "room=1", new StringWriter()) { }

            public override string GetServerName() { return "admin.rooms.example"; }

            /// <summary>
            /// Routes SERVER_NAME to the override so helpers that read the server variable agree
            /// with GetServerName.
            /// </summary>
            public override string GetServerVariable(string name) { return name == "SERVER_NAME" ? GetServerName() : base.GetServerVariable(name); }
        }

        /// <summary>
        /// A handler that does nothing, needed only because GetHost returns null for a context with
        /// no handler, as the assertions below show.
        /// </summary>
        private class Handler : IHttpHandler
        {
            public bool IsReusable => true;

            public void ProcessRequest(HttpContext context) { }
        }

        [Fact]
        public void HttpContextUtilsReadTheRequest()
        {
            var context = new HttpContext(new Worker()) { Handler = new Handler() };
            // The URL's host comes from the Worker's overridden server name.
            Assert.Equal("admin.rooms.example", HttpContextUtils.GetUrl(context).Host);
            Assert.Equal("rooms.example", HttpContextUtils.GetNakedDomain(context));
            Assert.Equal("admin.rooms.example", HttpContextUtils.GetHost(context));
            Assert.Null(HttpContextUtils.GetHost(new HttpContext(new Worker())));

            // The parameterless overloads read HttpContext.Current, a process-wide static. It is
            // set only for these two calls and cleared in finally so no other test sees this
            // context.
            HttpContext.Current = context;
            try
            {
                Assert.Equal("admin", HttpContextUtils.GetSubdomain());
                Assert.Equal("rooms.example", HttpContextUtils.GetNakedDomain());
            }
            finally
            {
                HttpContext.Current = null;
            }
            // With no current context the current URL is null, not an exception.
            Assert.Null(HttpContextUtils.GetCurrentUrl());
            // Everything left of the two-label naked domain is the subdomain, dots included, so
            // a.b.rooms.example gives a.b. A bare naked domain or an IP address has no subdomain.
            Assert.Equal("a.b", HttpContextUtils.GetSubdomain("a.b.rooms.example"));
            Assert.Null(HttpContextUtils.GetSubdomain("rooms.example"));
            Assert.Null(HttpContextUtils.GetSubdomain("10.1.2.3"));
            // IPv6 loopback counts as an IP address. A subdomain label may end with a digit but
            // not start with one.
            Assert.True(HttpContextUtils.IsIpAddress("::1"));
            Assert.True(HttpContextUtils.IsSubdomainValid("admin2"));
            Assert.False(HttpContextUtils.IsSubdomainValid("2admin"));
        }

        [Fact]
        public void PathUtils()
        {
            // A slash becomes an underscore, and three trailing dots become a single underscore.
            // IsLegalFileName accepts a full path with directory separators.
            Assert.Equal("a_b", SyreTor.Commons.PathUtils.MakeValidFileName("a/b"));
            Assert.Equal("name_", SyreTor.Commons.PathUtils.MakeValidFileName("name..."));
            Assert.True(SyreTor.Commons.PathUtils.IsLegalFileName("/tmp/ok.txt"));
            // Spaces and hash signs are percent-encoded while slashes stay. A path starting with
            // two slashes gets the file scheme put in front.
            Assert.Equal("docs/my%20file%231.txt", SyreTor.Commons.PathUtils.FilePathToFileUrl("docs/my file#1.txt"));
            Assert.Equal("file://server/share/a.txt", SyreTor.Commons.PathUtils.FilePathToFileUrl("//server/share/a.txt"));
        }

        [Fact]
        public void ByteUtils()
        {
            // Hex output is upper case with two digits per byte, so 0, 255, 16 give 00FF10. The
            // overload with offset 1 and count 1 takes only the 255.
            Assert.Equal("00FF10", Tallerel.Utils.ByteUtils.ConvertBytesToHex(new byte[] { 0, 255, 16 }));
            Assert.Equal("FF", Tallerel.Utils.ByteUtils.ConvertBytesToHex(new byte[] { 0, 255, 16 }, 1, 1));
            // Lower-case digits are accepted, and an odd digit count throws FormatException.
            Assert.Equal(new byte[] { 0, 255, 16 }, Tallerel.Utils.ByteUtils.ConvertHexToBytes("00ff10"));
            Assert.Throws<FormatException>(() => Tallerel.Utils.ByteUtils.ConvertHexToBytes("abc"));
            // The Try form returns false on invalid base64 instead of throwing.
            Assert.True(Tallerel.Utils.ByteUtils.TryConvertFromBase64String("AP8Q", out var bytes));
            Assert.Equal(new byte[] { 0, 255, 16 }, bytes);
            Assert.False(Tallerel.Utils.ByteUtils.TryConvertFromBase64String("*", out bytes));
            // 0x0102 is written as four bytes, most significant first for big endian and reversed
            // for little endian.
            Assert.Equal(new byte[] { 0, 0, 1, 2 }, Tallerel.Utils.ByteUtils.GetBytesBigEndian(0x0102));
            Assert.Equal(new byte[] { 2, 1, 0, 0 }, Tallerel.Utils.ByteUtils.GetBytesLittleEndian(0x0102));
            // Reading starts at the offset, so the leading 9 is skipped and bytes 1, 2, 3, 4 form
            // 0x01020304. Read little endian, the same four bytes give 0x04030201.
            Assert.Equal(0x01020304, Tallerel.Utils.ByteUtils.GetBigEndianIntegerFromByteArray(new byte[] { 9, 1, 2, 3, 4 }, 1));
            Assert.Equal(0x04030201, Tallerel.Utils.ByteUtils.GetLittleEndianIntegerFromByteArray(new byte[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void ExceptionExtensions()
        {
            var exception = new InvalidOperationException("outer", new ArgumentException("inner"));
            // Each exception renders as full type name, colon and message. Each inner exception
            // follows after a bare newline with an InnerException prefix; the separator is not
            // Environment.NewLine.
            Assert.Equal("System.InvalidOperationException: outer\nInnerException: System.ArgumentException: inner", exception.ToAggregatedErrorMessage());
            // Renderers are chosen by exception type. The outer type's renderer throws, and the
            // expected text shows that this falls back to the default rendering while the inner
            // exception still uses its own renderer.
            var renderers = new System.Collections.Generic.Dictionary<Type, Func<Exception, string>>
            {
                { typeof(ArgumentException), e => "rendered " + e.Message },
                { typeof(InvalidOperationException), e => throw new Exception() },
            };
            Assert.Equal("System.InvalidOperationException: outer\nInnerException: System.ArgumentException: rendered inner", exception.ToAggregatedErrorMessage(renderers));
            Assert.Throws<ArgumentNullException>(() => exception.ToAggregatedErrorMessage(null));

            // FindInnerException returns the very inner instance, or null when no exception of
            // that type is in the chain.
            Assert.Same(exception.InnerException, exception.FindInnerException<ArgumentException>());
            Assert.Null(exception.FindInnerException<TimeoutException>());
            // OutOfMemoryException wrapped in TargetInvocationException counts as fatal.
            // InsufficientMemoryException does not, though it derives from OutOfMemoryException.
            Assert.True(new System.Reflection.TargetInvocationException(new OutOfMemoryException()).IsFatal());
            Assert.False(new InsufficientMemoryException().IsFatal());
            Assert.False(exception.IsFatal());

            try
            {
                throw new InvalidOperationException("thrown");
            }
            catch (InvalidOperationException thrown)
            {
                var trace = thrown.StackTrace;
                // The trace captured before the call must still be contained in StackTrace
                // afterwards.
                thrown.PreserveStackTrace();
                Assert.Contains(trace.Trim(), thrown.StackTrace);
            }
        }

        /// <summary>
        /// The first import lacks the using keyword and the second includes it; the expected output
        /// shows both become a full using line. The other arguments supply the namespace, kind,
        /// visibility, name, attributes and base list that wrap the body.
        /// </summary>
        private class RoomGenerator : SourceCodeGenerator
        {
            public RoomGenerator() : base(new[] { "System", "using System.Linq;" }, "Rooms", Kind.Class, Visibility.Public, "Room", new[] { "[Serializable]" }, new[] { "IDisposable" }) { }

            public override void PrintBody()
            {
                // PrintBlock writes the header, an opening brace, the action's lines one tab
                // deeper, and a closing brace.
                PrintBlock("public void Dispose()", () => PrintLine("return;"));
            }
        }

        [Fact]
        public void SourceCodeGenerator()
        {
            var generator = new RoomGenerator();
            // The expected text indents one tab per level, has a blank line after the usings, and
            // ends with a trailing newline, all joined with Environment.NewLine.
            var expected = string.Join(Environment.NewLine, "using System;", "using System.Linq;", "", "namespace Rooms", "{",
                "\t[Serializable]", "\tpublic class Room : IDisposable", "\t{", "\t\tpublic void Dispose()", "\t\t{", "\t\t\treturn;", "\t\t}", "\t}", "}", "");
            Assert.Equal(expected, generator.GenerateSourceCode());
            // A second call yields identical text, so generating does not pile up output between
            // calls.
            Assert.Equal(expected, generator.GenerateSourceCode());
        }
    }
}
