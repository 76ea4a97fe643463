/*
 * Two ISessionStorage implementations. One keeps values in the current HTTP context's session; the
 * other keeps them in a per-instance dictionary that ignores timeToLive and returns default(T) for
 * missing keys.
 */
using System.Collections.Generic;

namespace SyreTor.Commons
{
	public class HttpContextSessionStorage : ISessionStorage
	{
		private readonly IHttpContextProvider httpContextProvider;

		public HttpContextSessionStorage(IHttpContextProvider httpContextProvider)
		{
			this.httpContextProvider = httpContextProvider;
		}

		public void Store<T>(string key, T value, int timeToLive)
		{
			var session = httpContextProvider.GetCurrentHttpContext().Session;
			session[key] = value;
			// Timeout belongs to the whole session, not to this key, so each Store resets it for
			// every stored value.
			session.Timeout = timeToLive;
		}

		public T Get<T>(string key)
		{
			return (T)(httpContextProvider.GetCurrentHttpContext().Session[key]);
		}

		public void Remove(string key)
		{
			httpContextProvider.GetCurrentHttpContext().Session.Remove(key);
		}
	}

	public class SessionStorage : ISessionStorage
	{
		private readonly Dictionary<string, object> _storage = new Dictionary<string, object>();

		public void Store<T>(string key, T value, int timeToLive)
		{
			_storage[key] = value;
		}

		public T Get<T>(string key)
		{
			if (!_storage.ContainsKey(key))
			{
				return default(T);
			}
			return (T)_storage[key];
		}

		public void Remove(string key)
		{
			_storage.Remove(key);
		}
	}
}
