/*
 * Base for request bodies: a subclass supplies Content as text, and GetBytes encodes it as UTF-8
 * for HttpClient.Post.
 */
using System.Text;

namespace Tallerel.Net
{
    public abstract class HttpPostData
    {
        protected HttpPostData(string contentType)
        {
            ContentType = contentType;
        }

        public string ContentType { get; private set; }

        public abstract string Content { get; }

        public byte[] GetBytes()
        {
            return Encoding.UTF8.GetBytes(Content);
        }

        public override string ToString()
        {
            return Content ?? "No data";
        }

        /// <summary>
        /// Each read creates a new FormHttpPostData.
        /// </summary>
        public static HttpPostData Empty
        {
            get { return new FormHttpPostData(); }
        }
    }
}
