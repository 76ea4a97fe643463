/*
 * Turns Localizable values into text, optionally with format arguments.
 */
using System.Globalization;

namespace Tallerel.Localization
{
	public interface ILocalizer
	{
		CultureInfo CurrentCulture { get; }
		string Localize(Localizable localizable);
		string Localize(Localizable localizable, params string[] args);
	}
}
