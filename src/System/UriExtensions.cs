/*
 * Extension helpers on Uri that take the last two dot-separated labels of the authority, match
 * text case-insensitively against the whole URI, and test whether the host parses as an IP
 * address.
 */
using System.Net;

namespace System
{
    public static class UriExtensions
    {
        /// <summary>
        /// Authority keeps a non-default port on its last label, and only two labels are kept, so
        /// a.b.c gives b.c.
        /// </summary>
        public static string GetNakedDomain(this Uri uri)
        {
            var nodes = uri.Authority.Split('.');
            if (nodes.Length < 2)
            {
                return uri.Authority;
            }
            return nodes[nodes.Length - 2] + "." + nodes[nodes.Length - 1];
        }

        public static bool Contains(this Uri uri, string comparand)
        {
            return uri.ToString().ToLower().Contains(comparand.ToLower());
        }

        public static bool Contains(this Uri uri, string comparand, string orComparand)
        {
            return Contains(uri, comparand) || Contains(uri, orComparand);
        }

        public static bool IsHostIpAddress(this Uri uri)
        {
            if (string.IsNullOrEmpty(uri.Host))
            {
                return false;
            }
            IPAddress ip;
            return IPAddress.TryParse(uri.Host, out ip);
        }
    }
}
