/*
 * Covers the session token generator and the JWT helpers. A token made with a fixed clock must
 * carry the user's name and id as claims and expire two minutes after the clock's time. A token is
 * refused by a second generator and when its payload has been swapped. JsonWebToken.TryParse reads
 * the header and payload of a three-part token, and Credential.ToString masks the password.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using SyreTor.Commons;
using SyreTor.Commons.Security;
using Tallerel.Security;
using Xunit;

namespace Tallerel.Tests.Security
{
    public class TokenTests
    {
        /// <summary>
        /// Replaces the time source so the expiry can be checked against a known instant.
        /// </summary>
        private class FixedClock : ISystemClock
        {
            public DateTimeOffset UtcNow { get; set; }
        }

        [Fact]
        public void SessionTokensCarryTheUserAndExpireAfterTwoMinutes()
        {
            // The clock is set 30 seconds in the past, so the token still validates now, while the
            // expected expiry follows the clock rather than the real time.
            var clock = new FixedClock { UtcNow = new DateTimeOffset(DateTime.UtcNow.AddSeconds(-30)) };
            var generator = new JwtTokenGenerator(clock);
            var token = generator.Generate(new UserSessionTokenData { UserId = 42, Name = "ann" });

            var principal = generator.GetPrincipal(token);
            Assert.Equal("ann", principal.FindFirst(ClaimTypes.Name).Value);
            Assert.Equal("42", principal.FindFirst("userid").Value);
            var expires = new JwtSecurityTokenHandler().ReadJwtToken(token).ValidTo;
            // The one-second tolerance allows for the JWT exp claim holding whole seconds only.
            Assert.Equal(clock.UtcNow.UtcDateTime.AddMinutes(2), expires, TimeSpan.FromSeconds(1));
        }

        [Fact]
        public void ForeignAndTamperedTokensAreRefused()
        {
            var clock = new FixedClock { UtcNow = DateTimeOffset.UtcNow };
            var generator = new JwtTokenGenerator(clock);
            var token = generator.Generate(new UserSessionTokenData { UserId = 1, Name = "ann" });

            // A second generator built with the same clock cannot validate the first one's token,
            // so tokens are only accepted by the generator that made them.
            Assert.ThrowsAny<Exception>(() => new JwtTokenGenerator(clock).GetPrincipal(token));
            var parts = token.Split('.');
            // The header and signature are kept while the payload is replaced with other claims.
            // The signature no longer matches, so validation has to throw.
            var tampered = parts[0] + "." + Base64Url("{\"unique_name\":\"eve\",\"userid\":\"1\",\"exp\":4102444800}") + "." + parts[2];
            Assert.ThrowsAny<Exception>(() => generator.GetPrincipal(tampered));
        }

        private static string Base64Url(string json)
        {
            // Base64url as JWTs use it: padding removed, and '+' and '/' replaced with '-' and
            // '_'.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        [Fact]
        public void JsonWebTokenParsing()
        {
            var token = Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + Base64Url("{\"sub\":\"ann\",\"n\":3}") + ".sig";
            Assert.True(JsonWebToken.TryParse(token, out var jwt));
            Assert.Equal("HS256", jwt.Algorithm);
            Assert.Equal("JWT", jwt.Type);
            Assert.Equal("ann", jwt.Payload["sub"]);
            // Whole JSON numbers come back as long, so 3 has to be compared as 3L.
            Assert.Equal(3L, jwt.Payload["n"]);

            // Two parts are not a JWT, and on failure the out value is set to null.
            Assert.False(JsonWebToken.TryParse("a.b", out jwt));
            Assert.Null(jwt);
            // The typ check is case-sensitive: a lowercase "jwt" is refused.
            Assert.False(JsonWebToken.TryParse(Base64Url("{\"alg\":\"HS256\",\"typ\":\"jwt\"}") + "." + Base64Url("{}") + ".sig", out jwt));
            // Parts that are not valid base64url JSON make parsing return false instead of
            // throwing.
            Assert.False(JsonWebToken.TryParse("a.b.c", out jwt));
            // Null input throws instead of returning false.
            Assert.Throws<ArgumentNullException>(() => JsonWebToken.TryParse(null, out jwt));
        }

        [Fact]
        public void CredentialHidesThePassword()
        {
            // The six-letter password prints as four asterisks, not one per character, while an
            // empty password prints as nothing.
            Assert.Equal("CredentialType: Generic, ApplicationName: app, UserName: ann, Password: ****",
                new Credential(CredentialType.Generic, "app", "ann", "secret").ToString());
            Assert.EndsWith("Password: ", new Credential(CredentialType.Generic, "app", "ann", "").ToString());
        }
    }
}
