using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Net;

namespace SyreTor
{
	/// <summary>
	/// Utility methods for HttpContext.
	/// </summary>
	public static class HttpContextUtils
	{
		/// <summary>
		/// The subdomain must start with a letter and hold only letters and digits. "admin" and
		/// "admin2" match, while "2admin", "admin-2" and the empty string do not.
		/// </summary>
		private static readonly Regex ValidSubdomainRegex = new Regex("^[a-zA-Z]+[a-zA-Z0-9]*$", RegexOptions.Compiled);

		/// <summary>
		/// Gets the URL of the request being processed by the current HttpContext, of null if it doesn't exist.
		/// </summary>
		public static Uri GetCurrentUrl()
		{
			// HttpContext.Current is null outside a request thread, such as in background work or
			// tests.
			var httpContext = HttpContext.Current;

			if (httpContext != null)
			{
				return GetUrl(httpContext);
			}

			return null;
		}

		/// <summary>
		/// Gets the URL of the request that the HttpContext is processing.
		/// </summary>
		public static Uri GetUrl(HttpContext httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			return GetUrl(new HttpContextWrapper(httpContext));
		}

		/// <summary>
		/// Gets the URL of the request that the HttpContext is processing.
		/// </summary>
		public static Uri GetUrl(HttpContextBase httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			// With no handler and empty application state there is no live request, so null is
			// returned before Request is touched.
			if (httpContext.Handler == null && httpContext.Application.Count == 0)
			{
				return null;
			}

			// Reading Request can throw when no request is attached, and any such failure yields
			// null.
			try
			{
				return httpContext.Request.Url;
			}
			catch
			{
				//  the request is not available, may just be a unit test
				return null;
			}
		}

		/// <summary>
		/// Gets the domain from the URL of the request being processed by the current HttpContext.
		/// Any leading "www" is dropped.
		/// </summary>
		/// <example>If the request URL is http://admin.domain.example/Login.aspx" this method will return domain.example.</example>
		public static string GetNakedDomain()
		{
			var httpContext = HttpContext.Current;

			if (httpContext != null)
			{
				return GetNakedDomain(httpContext);
			}

			return null;
		}

		/// <summary>
		/// Gets the domain from the URL of the request being processed by HttpContext.
		/// Any leading "www" is dropped.
		/// </summary>
		/// <example>If the request URL is http://admin.domain.example/Login.aspx" this method will return domain.example.</example>
		public static string GetNakedDomain(HttpContext httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			return GetNakedDomain(new HttpContextWrapper(httpContext));
		}

		/// <summary>
		/// Gets the domain from the URL of the request being processed by HttpContext.
		/// Any leading "www" is dropped.
		/// </summary>
		/// <example>If the request URL is http://admin.domain.example/Login.aspx" this method will return domain.example.</example>
		public static string GetNakedDomain(HttpContextBase httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			return httpContext.Request.Url.GetNakedDomain();
		}

		/// <summary>
		/// Retrieves whether or not a subdomain is valid by comparing it against the regex.
		/// </summary>
		public static bool IsSubdomainValid(string subdomain)
		{
			if (subdomain == null)
			{
				throw new ArgumentNullException("subdomain");
			}

			// An empty string never matches, because the pattern needs at least one letter.
			return ValidSubdomainRegex.IsMatch(subdomain);
		}

		/// <summary>
		/// Gets the subdomain from the URL of the request being processed by the current HttpContext.
		/// </summary>
		/// <example>If the request URL is http://admin.domain.example/Login.aspx" this method will return admin.</example>
		public static string GetSubdomain()
		{
			HttpContextBase httpContext = GetCurrentHttpContext();

			if (httpContext != null)
			{
				return GetSubdomain(httpContext);
			}

			return null;
		}

		/// <summary>
		/// Gets the host name from the URL of the request being processed by the current HttpContext.
		/// </summary>
		public static string GetHost()
		{
			HttpContextBase httpContext = GetCurrentHttpContext();

			if (httpContext != null)
			{
				return GetHost(httpContext);
			}

			return null;
		}

		/// <summary>
		/// Gets the host name from the URL of the request being processed by the HttpContext.
		/// </summary>
		public static string GetHost(HttpContext httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			return GetHost(new HttpContextWrapper(httpContext));
		}

		/// <summary>
		/// Gets the host name from the URL of the request being processed by the HttpContext.
		/// </summary>
		public static string GetHost(HttpContextBase httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			if (httpContext.Handler == null && httpContext.Application.Count == 0)
			{
				return null;
			}

			try
			{
				// SERVER_NAME is read instead of Request.Url. An empty value or an IP address
				// gives null, so callers only ever get a host name.
				var host = httpContext.Request.ServerVariables["SERVER_NAME"];
				return string.IsNullOrEmpty(host) || IsIpAddress(host) ? null : host;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the subdomain from the passed in host name.
		/// </summary>
		/// <param name="host">This is the host name, an IP address can also be passed in.</param>
		/// <example>If host is "admin.domain.example" this method will return admin.</example>
		public static string GetSubdomain(string host)
		{
			if (!string.IsNullOrEmpty(host) && !IsIpAddress(host))
			{
				string[] hostParts = host.Split('.');

				// A host of two parts or fewer, such as "domain.example", has no subdomain and
				// gives null.
				if (hostParts.Length > 2)
				{
					//  the host is in the form xxx.test.com, where xxx is the subdomain
					return string.Join(".", hostParts.Slice(hostParts.Length - 2));
				}
			}

			return null;
		}

		/// <summary>
		/// Gets whether or not a string value is an IP address.
		/// </summary>
		public static bool IsIpAddress(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			IPAddress address;
			// A parse failure returns false rather than throwing. All-digit strings such as "42"
			// also parse as addresses.
			return IPAddress.TryParse(value, out address);
		}

		private static HttpContextBase GetCurrentHttpContext()
		{
			var httpContext = HttpContext.Current;

			if (httpContext != null)
			{
				return new HttpContextWrapper(httpContext);
			}

			return null;
		}

		/// <summary>
		/// A null host from GetHost passes through and comes back as null.
		/// </summary>
		private static string GetSubdomain(HttpContextBase httpContext)
		{
			var host = GetHost(httpContext);
			return GetSubdomain(host);
		}
	}
}
