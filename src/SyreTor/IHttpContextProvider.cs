/*
 * Returns the current HTTP context as the HttpContextBase wrapper type.
 */
using System.Web;

namespace SyreTor
{
    public interface IHttpContextProvider
    {
        HttpContextBase GetCurrentHttpContext();
    }
}
