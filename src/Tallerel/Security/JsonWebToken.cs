/*
 * Parses a JSON Web Token into its header algorithm, its type and its payload claims without
 * checking the signature. TryParse splits the token into three dot-separated parts,
 * base64url-decodes the header and payload, and deserialises each as JSON. The signature part is
 * only counted, never decoded or verified.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tallerel.Serialization;

namespace Tallerel.Security
{
    public class JsonWebToken
    {
        /// <summary>
        /// Lower-case property names match the JSON keys of the token header.
        /// </summary>
        private class JwtHeader
        {
            public string alg { get; set; } 
            public string typ { get; set; }

            public JwtHeader() { }
        }


        #region Properties

        public string Algorithm { get; set; }
        public string Type { get; set; }
        public Dictionary<string, object> Payload { get; set; }

        #endregion


        #region Construction

        public static bool TryParse(string token, out JsonWebToken jwt)
        {
            // Null throws instead of returning false; all other bad input, including bad base64 or
            // JSON, yields false.
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            jwt = null;

            string[] parts = token.Split('.');
            if (parts.Length != 3)
            {
                // JSON web token must include header, payload, and signature
                return false;
            }

            try
            {
                JwtHeader jwtHeader = Serializer.JsonDeserialize<JwtHeader>(Encoding.UTF8.GetString(ConvertFromBase64UrlString(parts[0])));

                // Only a typ of exactly "JWT" is accepted, so a missing typ or a different case
                // such as "jwt" fails.
                if (jwtHeader.typ != "JWT")
                {
                    return false;
                }

                // Claim values stay typed as object; their runtime types depend on the serializer.
                var payload = Serializer.JsonDeserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(ConvertFromBase64UrlString(parts[1])));

                jwt = new JsonWebToken
                          {
                              Algorithm = jwtHeader.alg,
                              Type = jwtHeader.typ,
                              Payload = payload,
                          };

                return true;
            }
            catch (Exception)
            {
                // Probably not valid Json etc.
                return false;
            }
        }

        private static byte[] ConvertFromBase64UrlString(string str)
        {
            // Maps the URL-safe characters back to the standard base64 alphabet before the padding
            // that base64url drops is restored.
            string s = str.Replace('-', '+').Replace('_', '/');
            // A remainder of 2 needs two '=' and a remainder of 3 needs one, so a 3-character
            // segment becomes 4 characters. A remainder of 1 can never be valid base64, so
            // FromBase64String throws and TryParse catches it.
            switch (s.Length%4)
            {
                case 2:
                    s += "==";
                    break;

                case 3:
                    s += "=";
                    break;
            }
            return Convert.FromBase64String(s);
        }

        #endregion
    }
}
