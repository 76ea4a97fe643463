/*
 * Resolves a localized string from ASP.NET global resources, using the current UI culture when no
 * culture is passed, and never returns null for a missing entry.
 */
using System.Globalization;
using System.Web;
using Tallerel;

namespace Tallerel.Localization
{
    public class AppGlobalLocalizationResourceProvider : ILocalizationResourceProvider
    {
        public string GetLocalizationResource(string classKey, string resourceKey, CultureInfo culture)
        {
            var result = (string)HttpContext.GetGlobalResourceObject(classKey, resourceKey, culture ?? CultureInfo.CurrentUICulture);
            if (result == null)
            {
                Log.Error(ApplicationLogEvents.LocalizationResourceNotFound, "The requested localization resource was not found", new { classKey, resourceKey });
                // The key itself stands in for the missing text, so the caller still gets a
                // non-null string to display or format.
                return resourceKey;
            }
            return result;
        }
    }
}
