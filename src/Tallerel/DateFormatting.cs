/*
 * Chooses between the default date format and a shortened one.
 */
namespace Tallerel
{
	public enum DateFormatting
	{
		Default,
		Shortened
	}
}
