/*
 * Derives a display name, first and last names and a company name from one email address that
 * EmailValidator accepts. Name comes from the part before "@", and Firstname and Lastname split
 * Name on spaces. Company comes from the host, skipping a known two-part suffix. Each property is
 * recomputed on every read and title-cased with the current culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mail;

namespace Tallerel.Utils
{
    public class EmailExtractorUtility
    {
        private string email;

        public EmailExtractorUtility(string email)
        {

            // Null, empty or whitespace input throws an argument exception. An address the
            // validator rejects throws a plain Exception that includes the address.
            if (email == null)
            {
                throw new ArgumentNullException("Email address was null");
            }

            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentException("Email address was not set");
            }

            if (!EmailValidator.Default.IsValidEmail(email))
            {
                throw new System.Exception("[" + email + "] is not a valid email");
            }

            this.email = email;

        }

        /// <summary>
        /// Lists the two-part suffixes that Company strips as a unit; a new array is returned on
        /// each read.
        /// </summary>
        public string[] SLDList
        {
            get
            {
                return new[]
                {
                    ".co.jp", ".org.uk", ".net.uk", ".co.uk", ".com.au", ".co.at", ".co.hu", ".co.nz", ".co.il"
                };
            }
        }

        public string Name
        {
            get
            {
                string name = email.Split(new char[] { '@' })[0];
                name = name.Replace(".", " ");
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
            }
        }

        public string Company
        {
            get
            {
                MailAddress address = new MailAddress(email);
                string host = address.Host.ToLower();

                //adjust for .co.uk, .org.uk domains
                var matched = SLDList.Where(sld => host.EndsWith(sld.ToLower())).ToArray();

                // The first listed suffix the host ends with is replaced, so the label before it
                // becomes second to last. For example, "acme.co.uk" becomes "acme.sld-replace" and
                // yields "Acme".
                if (matched.Length > 0)
                    host = host.Replace(matched[0], ".sld-replace");
                string[] pieces = host.Split(new char[] { '.' });
                // Otherwise the label before the last dot is used, so "mail.big-co.com" gives
                // "big-co" and then "Big Co". A host with no dot is used whole.
                if (pieces.Length > 1)
                    host = pieces[pieces.Length - 2];
                host = host.Replace("-", " ").Replace("_", " ");
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(host);
            }
        }

        public string Firstname
        {
            get
            {
                string name = Name;
                string[] pieces = name.Split(new char[] { ' ' });
                if (pieces.Length > 1)
                {
                    // With three or more parts, the first two become the first name, so "John Paul
                    // Smith" gives "John Paul".
                    if (pieces.Length > 2)
                        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(string.Join(" ", pieces.Take(2).ToArray()));
                    else
                        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(pieces[0]);
                }
                return name;
            }
        }

        public string Lastname
        {
            get
            {
                string[] pieces = Name.Split(new char[] { ' ' });
                if (pieces.Length > 1)
                {
                    // Mirrors Firstname: from three parts on, everything after the first two is
                    // the last name; with two parts, the second; with one part, an empty string.
                    if (pieces.Length > 2)
                        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(string.Join(" ", pieces.Skip(2).ToArray()));
                    else
                        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(pieces[1]);
                }
                return "";
            }
        }
    }
}
