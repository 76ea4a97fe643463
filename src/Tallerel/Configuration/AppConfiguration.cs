/*
 * Reads typed application settings through a replaceable static provider, and every GetSetting
 * overload ends in Provider.GetSetting with a name and a fallback value. The default provider
 * reads ConfigurationManager.AppSettings through a GetValue<T> extension. AppConfigurationKey<T>
 * pairs a name with its default, so a key can be declared once and read later, also by implicit
 * conversion to T. Each GetValue call goes back through whatever Provider is current at that
 * moment.
 */
using System;
using System.Diagnostics;
using System.Configuration;

namespace Tallerel.Configuration
{
	public static class AppConfiguration
	{
		/// <summary>
		/// Public and assignable, so setting another provider redirects every later read, including
		/// reads through keys created earlier.
		/// </summary>
		public static IAppConfigurationProvider Provider = new DefaultAppConfigurationProvider();

		public static T GetSetting<T>(AppConfigurationKey<T> key)
		{
			return Provider.GetSetting<T>(key.Key, key.DefaultValue);
		}

		public static T GetSetting<T>(string name, T defaultValue)
		{
			return Provider.GetSetting<T>(name, defaultValue);
		}

		public static T GetSetting<T>(string name)
		{
			// Passes default(T) as the fallback, which is null for reference types and zero for
			// numeric ones.
			return GetSetting<T>(name, default(T));
		}

		public static string GetSetting(string name)
		{
			// Unlike GetSetting<string>(name), which passes null as the fallback, this overload
			// passes an empty string.
			return GetSetting<string>(name, string.Empty);
		}
	}

	public class DefaultAppConfigurationProvider : IAppConfigurationProvider
	{
		public T GetSetting<T>(string name, T defaultValue)
		{
			return System.Configuration.ConfigurationManager.AppSettings.GetValue<T>(name, defaultValue);
		}
	}


	/// <summary>
	/// The debugger display calls GetValue, so inspecting a key reads the live setting.
	/// </summary>
	[DebuggerDisplay("Key = {Key}, Value = {GetValue()}")]
	public class AppConfigurationKey<T>
	{
		public string Key { get; private set; }
		public T DefaultValue { get; private set; }

		public AppConfigurationKey(string key) : this(key, default(T)) { }
		public AppConfigurationKey(string key, T defaultValue)
		{
			Key = key;
			DefaultValue = defaultValue;
		}
		public T GetValue()
		{
			return AppConfiguration.GetSetting<T>(this);
		}

		public static implicit operator T(AppConfigurationKey<T> config)
		{
			return config.GetValue();
		}

		public override string ToString()
		{
			return Convert.ToString(GetValue());
		}

		/// <summary>
		/// Builds a temporary key so that a one-off read takes the same path as a declared key.
		/// </summary>
		public static T GetConfigurationValue(string key)
		{
			AppConfigurationKey<T> configurationKey = new AppConfigurationKey<T>(key, default(T));
			return configurationKey.GetValue();
		}
		public static T GetConfigurationValue(string key, T defaultValue)
		{
			AppConfigurationKey<T> configurationKey = new AppConfigurationKey<T>(key, defaultValue);
			return configurationKey.GetValue();
		}

	}



	public class AppConfigurationKey : AppConfigurationKey<string>
	{
		public AppConfigurationKey(string key) : base(key) { }
		public AppConfigurationKey(string key, string defaultValue) : base(key, defaultValue) { }
	}

}
