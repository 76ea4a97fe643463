using System.Text.RegularExpressions;

namespace Tallerel.Utils
{
    public class EmailValidator
    {
        public static readonly EmailValidator Default = new EmailValidator();

        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$", RegexOptions.Compiled);

        /// <summary>
        /// True for a local part, an '@' and a domain of at least two dot-separated labels.
        /// </summary>
        public bool IsValidEmail(string email)
        {
            return email != null && EmailPattern.IsMatch(email);
        }
    }
}
