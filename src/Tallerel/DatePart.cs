/*
 * Names the day, month or year component of a date.
 */
namespace Tallerel
{
	public enum DatePart
	{
		Day,
		Month,
		Year
	}
}
