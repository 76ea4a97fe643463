/*
 * Builds a form-encoded request body from a dictionary of fields, with the content type set
 * through the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Tallerel.Net
{
    /// <summary>
    /// Form fields, sent as application/x-www-form-urlencoded.
    /// </summary>
    public class FormHttpPostData : HttpPostData
    {
        private readonly IDictionary<string, string> _fields;

        public FormHttpPostData()
            : this(new Dictionary<string, string>())
        {
        }

        public FormHttpPostData(IDictionary<string, string> fields)
            : base("application/x-www-form-urlencoded")
        {
            _fields = fields;
        }

        public override string Content
        {
            // Each key and value is URL-encoded and the pairs are joined by '&' in dictionary
            // order, e.g. "a b" to "1&2" gives "a+b=1%262"; it is rebuilt on every read, and no
            // fields give an empty string.
            get { return string.Join("&", _fields.Select(x => HttpUtility.UrlEncode(x.Key) + "=" + HttpUtility.UrlEncode(x.Value))); }
        }
    }
}
