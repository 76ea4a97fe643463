/*
 * Day is the first member, so it is the default value.
 */
namespace SyreTor.Models.Recurrency
{
	public enum DayKind
	{
		Day,
		Weekday,
		WeekendDay
	}
}
