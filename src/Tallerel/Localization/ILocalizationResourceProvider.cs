/*
 * Looks up a resource string by class key, resource key and culture.
 */
using System.Globalization;

namespace Tallerel.Localization
{
	public interface ILocalizationResourceProvider
	{
		string GetLocalizationResource(string classKey, string resourceKey, CultureInfo culture);
	}
}
