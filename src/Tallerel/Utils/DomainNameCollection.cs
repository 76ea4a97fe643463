/*
 * Splits a semicolon-separated string into domain names and sorts each into a valid or invalid
 * list using DomainNameValidator. A "*" entry makes the collection a wildcard: it then holds only
 * "*", and Contains accepts any valid domain. Enumeration and the string form cover only the valid
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tallerel.Utils
{
    /// <summary>
    /// Parses and validates a string of domains separated by semi-colons into a collection of valid domains.
    /// </summary>
    public class DomainNameCollection : IEnumerable<string>
    {
        private readonly List<string> _domainNames = new List<string>();
        private readonly List<string> _invalidNames = new List<string>();

        private DomainNameCollection(IEnumerable<string> domainNames)
        {
            bool containsWildcard = false;
            foreach (var domainName in domainNames)
            {
                // A wildcard moves every name accepted so far to the invalid list, and later names
                // are marked invalid. For example, "a.com;*;b.com" leaves valid ["*"] and invalid
                // ["a.com", "b.com"]. A repeated "*" moves the earlier one to the invalid list.
                if (domainName == "*")
                {
                    containsWildcard = true;
                    _invalidNames.AddRange(_domainNames);
                    _domainNames.Clear();
                    _domainNames.Add(domainName);
                }
                else if (!containsWildcard && DomainNameValidator.IsValid(domainName))
                {
                    _domainNames.Add(domainName);
                }
                else
                {
                    _invalidNames.Add(domainName);
                }
            }
        }

        public IEnumerable<string> ValidNames
        {
            get { return _domainNames; }
        }

        public IEnumerable<string> InvalidNames
        {
            get { return _invalidNames; }
        }

        public bool HasInvalidNames
        {
            get { return _invalidNames.Count > 0; }
        }

        public bool Contains(string domain)
        {
            if (domain == null) throw new ArgumentNullException("domain");
            // The argument must itself be a valid domain, so an IP address throws here even for a
            // wildcard collection.
            if (!DomainNameValidator.IsValid(domain)) throw new FormatException(domain + " is not a valid domain.");

            if (_domainNames.Count == 1 && _domainNames[0] == "*")
                return true;

            // The comparison ignores case, so "Example.COM" matches "example.com".
            return _domainNames.Contains(domain, StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _domainNames.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static DomainNameCollection ParseFromSemiColonSeparatedString(string value)
        {
            if (value == null) throw new ArgumentNullException("value");
            // Empty segments are dropped before trimming, so a whitespace-only segment still
            // reaches validation as an empty string.
            return new DomainNameCollection(value.Trim().Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()));
        }

        public string ToSemiColonSeparatedString()
        {
            // Invalid names are not written, so parsing a string and writing it back drops them.
            return String.Join(";", _domainNames);
        }
    }
}
