/*
 * Issues and checks HMAC-SHA256-signed JWTs that carry a user's name and id. The constructor draws
 * one random key, and Generate and GetPrincipal share it, so a token validates only on the
 * instance that signed it. A new instance rejects older tokens, and expiry comes from the injected
 * clock.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;
using SyreTor.Commons;

namespace SyreTor.Commons.Security
{
    public class JwtTokenGenerator
    {
        private readonly ISystemClock _systemClock;

        private readonly SymmetricSecurityKey _symmetricKey;

        public JwtTokenGenerator(ISystemClock systemClock) {
            _systemClock = systemClock;
            _symmetricKey = BuildKey();
        }

        private static SymmetricSecurityKey BuildKey() {
            // Sixty random bytes (480 bits) form the HMAC key, which lives only in this instance.
            var randomNumber = new byte[60];
            using (var cryptoProvider = new RNGCryptoServiceProvider()) {
                cryptoProvider.GetBytes(randomNumber);
            }

            return new SymmetricSecurityKey(randomNumber);
        }

        public string Generate(UserSessionTokenData userSessionTokenData) {
            var tokenHandler = new JwtSecurityTokenHandler();

            // Tokens expire two minutes after the clock's current time, so one issued at 10:00 UTC
            // expires at 10:02.
            const int sessionTimeoutInMinutes = 2;
            var utcNow = _systemClock.UtcNow.UtcDateTime;

            var tokenDescriptor = new SecurityTokenDescriptor {
                Subject = new ClaimsIdentity(new[] {
                    new Claim(ClaimTypes.Name, userSessionTokenData.Name),
                    new Claim("userid", userSessionTokenData.UserId.ToString())
                }),
                Expires = utcNow.AddMinutes(sessionTimeoutInMinutes),
                SigningCredentials = new SigningCredentials(_symmetricKey, SecurityAlgorithms.HmacSha256Signature)
            };
            var token = tokenHandler.CreateToken(tokenDescriptor);
            return tokenHandler.WriteToken(token);
        }

        public ClaimsPrincipal GetPrincipal(string token) {
            var tokenHandler = new JwtSecurityTokenHandler();
            var jwtToken = tokenHandler.ReadToken(token) as JwtSecurityToken;
            // A null from the as-cast means the parsed token isn't a JwtSecurityToken.
            if (jwtToken == null)
                return null;

            // Only signature and lifetime are checked, issuer and audience are skipped, and the
            // injected clock plays no part.
            var validationParameters = new TokenValidationParameters
            {
                RequireExpirationTime = true,
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKey = _symmetricKey
            };

            SecurityToken securityToken;
            return tokenHandler.ValidateToken(token, validationParameters, out securityToken);
        }
    }
}
