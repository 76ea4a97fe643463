using System;
using System.Net;

namespace Tallerel.Utils
{
    /// <summary>
    /// Validates that a value can be used as the host part of an http url; IP addresses are not accepted as domains.
    /// </summary>
    public static class DomainNameValidator
    {
        public static bool IsValid(string domainName)
        {
            if (domainName == null) throw new ArgumentNullException("domainName");

            Uri uri;
            if (!Uri.TryCreate(Uri.UriSchemeHttp + Uri.SchemeDelimiter + domainName, UriKind.Absolute, out uri))
                return false;

            //A URI can be a valid domain but most of our usages of Domain do not currently support
            //validating IP addresses, so we need to check for this and return false.
            IPAddress ipAddress;
            return !IPAddress.TryParse(domainName, out ipAddress);
        }
    }
}
