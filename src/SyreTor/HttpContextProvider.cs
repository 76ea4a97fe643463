using System.Web;

namespace SyreTor
{
	/// <summary>
	/// Wraps HttpContext.Current in a testable wrapper.
	/// </summary>
	public class HttpContextProvider : IHttpContextProvider
	{
		/// <summary>
		/// Outside a request HttpContext.Current is null and the wrapper constructor throws, so
		/// call this only during a request.
		/// </summary>
		public HttpContextBase GetCurrentHttpContext()
		{
			return new HttpContextWrapper(HttpContext.Current);
		}
	}
}
