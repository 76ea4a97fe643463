/*
 * Takes a request and its content string and returns a transformed content string.
 */
using System.Net;

namespace Tallerel.Net
{
    public interface IHttpWebRequestTransformer
    {
        string TransformRequest(HttpWebRequest request, string requestContent);
    }
}
