/*
 * Reads a named setting as T, with a default to fall back on.
 */
namespace Tallerel.Configuration
{
	public interface IAppConfigurationProvider
	{
		T GetSetting<T>(string name, T defaultValue);
	}
}
