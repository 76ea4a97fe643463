/*
 * Picks query string or HTML form encoding, numbered from 1.
 */
namespace Tallerel.Utils
{
	internal enum EncodingType
	{
		QueryString = 1,
		HtmlForm = 2
	}
}
