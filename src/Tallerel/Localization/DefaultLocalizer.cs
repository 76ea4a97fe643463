/*
 * Turns a Localizable into display text. The resource provider fetches the string for the
 * configured culture, the Localizable's format applies invariant upper or lower casing, and any
 * arguments are filled in with string.Format. A malformed format string is logged, and the
 * unformatted text is returned instead of throwing.
 */
using System.Globalization;
using Tallerel;

namespace Tallerel.Localization
{
    public class DefaultLocalizer : ILocalizer
	{
		private readonly ILocalizationResourceProvider _localizationResourceProvider;
		private readonly CultureInfo _culture;

	    public CultureInfo CurrentCulture
	    {
            // A null culture means the current UI culture is read on every access, so the value
            // follows changes to the thread's culture.
            get { return _culture ?? CultureInfo.CurrentUICulture; }
	    }

	    public DefaultLocalizer(ILocalizationResourceProvider localizationResourceProvider): this(localizationResourceProvider, default(CultureInfo))
	    {
	    }

	    public DefaultLocalizer(ILocalizationResourceProvider localizationResourceProvider, CultureInfo culture)
	    {
	        _localizationResourceProvider = localizationResourceProvider;
	        _culture = culture;
	    }

	    public string Localize(Localizable localizable)
		{
			return Localize(localizable, default(string[]));
		}

		public string Localize(Localizable localizable, params string[] args)
		{
			return GetResourceObject(localizable.ClassKey, localizable.ResourceKey, localizable.Format, args);
		}

		private string GetResourceObject(string classKey, string resourceKey, ResourceFormat format, params string[] args)
		{
		    // Passes the stored culture, which may be null, and leaves the fallback to the
		    // provider.
		    var resource = _localizationResourceProvider.GetLocalizationResource(classKey, resourceKey, _culture);

            if(format==ResourceFormat.Lower)
                resource = resource?.ToLowerInvariant();

            if(format==ResourceFormat.Upper)
                resource = resource?.ToUpperInvariant();

		    try 
			{
				// Localize without arguments passes null, so the text comes back as it is and
				// braces in it are not treated as placeholders.
				if (args == null)
					return resource;

				// For example, resource "{0} items" with args ["3"] gives "3 items"; a resource
				// that uses {1} with only one argument throws FormatException.
				return string.Format(resource, args);
			}
			catch (System.FormatException e)
			{
				Log.Error(ApplicationLogEvents.LocalizationResourceInvalidFormat, "A localization resource expected a different format", new {classKey, resourceKey, resource}, e);
				return resource;
			}
		}
	}
}
