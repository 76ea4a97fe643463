/*
 * Declares read-only members that describe a recurrence: its kind from RecurrenceType, its day,
 * month and weekday fields, its interval, and its limit by occurrence count, by end date or by
 * none.
 */
using System;
using QuabeLio.Descriptors;

namespace Tallerel.Interchange
{
	public interface IRecurrencePatternDefinition
	{
		int DayOfMonth { get; }
		/// <summary>
		/// Weekdays combine as DaysOfWeek bit flags, so Monday plus Friday gives 2 | 32 = 34.
		/// </summary>
		DaysOfWeek DayOfWeekMask { get; }
		int Duration { get; }
		DateTimeWithZone EndTime { get; }
		int Instance { get; }
		int Interval { get; }
		int MonthOfYear { get; }
		/// <summary>
		/// When true, NumberOfOccurrences and PatternEndDate give no limit.
		/// </summary>
		bool IsInfiniteRecurrence { get; }
		int NumberOfOccurrences { get; }
		DateTimeWithZone PatternEndDate { get; }
		DateTimeWithZone PatternStartDate { get; }
		RecurrenceType RecurrenceType { get; }
		bool Regenerate { get; }
		DateTimeWithZone StartTime { get; }
	}
}
