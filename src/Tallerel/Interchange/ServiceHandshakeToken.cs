/*
 * Holds the server version, authentication mode, suspension state, disabled modules, cookie names
 * and a settings dictionary, and renders them as one line of text. ToString reflects over every
 * public property and hands each to a helper that flattens dictionaries into key:value pairs, so
 * Settings prints its contents rather than its type name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Tallerel.Interchange
{
	[Serializable]
	public enum AuthenticationMode
	{
		None,
		Forms,
		Windows,
		SAML2
	}

	[Serializable]
	public class ServiceHandshakeToken
	{
		public VersionInfo ServerVersion { get; set; }
		public AuthenticationMode AuthenticationMode { get; set; }
		public bool Suspended { get; set; }
		public string SuspendedReason { get; set; }
		public string[] DisabledModules { get; set; }
		public string Message { get; set; }
		public string OutlookAuthCookieName { get; set; }
		public string WebAuthCookieName { get; set; }
		public Dictionary<string, object> Settings { get; set; }

		public override string ToString()
		{
			var builder = new List<string>();
			// Reflection does not guarantee declaration order, so the order of the name='value'
			// pairs can vary.
			foreach (var property in GetType().GetProperties())
			{
				builder.Add(string.Format("{0}='{1}'", property.Name, ToString(property)));
			}

			return "[" + string.Join(", ", builder.ToArray()) + "]";
		}

		private string ToString(PropertyInfo property)
		{
			// Null values become an empty string and print as ''.
			var value = property.GetValue(this, null) ?? "";

			var dictionary = value as IDictionary;
			if (dictionary == null)
			{
				// Non-dictionary values use their own ToString, so a string array such as
				// DisabledModules prints its type name, not its items.
				return value.ToString();
			}

			var builder = new List<string>();
			foreach (var key in dictionary.Keys)
			{
				// Convert.ToString turns a null entry into an empty string; an entry with key a
				// and value 1 renders as a:1, giving {a:1}.
				builder.Add(string.Format("{0}:{1}", key, Convert.ToString(dictionary[key])));
			}
			return "{" + string.Join(", ", builder.ToArray()) + "}";
		}
	}
}
