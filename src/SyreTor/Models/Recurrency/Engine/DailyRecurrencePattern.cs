/*
 * Two patterns that step forward from the template's start date: one by a fixed number of days,
 * one over weekdays only. Both build each occurrence with BuildOccurrenceForStartDate from the
 * template. GetFirstOccurrence starts from PatternStartDate, and GetNextOccurrence works from the
 * previous occurrence's start.
 */
using System;

namespace SyreTor.Models.Recurrency.Engine
{
    /// <summary>
    /// Repeats every DailyInterval days from the pattern's start; the interval is stored without
    /// validation.
    /// </summary>
    public class DailyRecurrencePattern : RecurrencePattern
    {
        private readonly int _dailyInterval;

        public int DailyInterval
        {
            get { return _dailyInterval; }
        }

        public DailyRecurrencePattern(int dailyInterval)
        {
            _dailyInterval = dailyInterval;
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            return BuildOccurrenceForStartDate(recurrence.PatternStartDate, recurrence.Template);
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            // With an interval of 3, a previous start on the 10th gives the 13th. An interval of 0
            // repeats the same date, and a negative one moves backwards.
            return BuildOccurrenceForStartDate(previousOccurenceStart.AddDays(_dailyInterval), recurrence.Template);
        }

        public override bool Equals(RecurrencePattern other)
        {
            var otherDailyPattern = other as DailyRecurrencePattern;
            // Only the interval is compared; the template is not part of a pattern's equality.
            return otherDailyPattern != null && DailyInterval == otherDailyPattern.DailyInterval;
        }
    }

    /// <summary>
    /// Repeats on every weekday, Monday to Friday, from the pattern's start.
    /// </summary>
    public class DailyWeekdayRecurrencePattern : RecurrencePattern
    {
        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            // A start on Saturday or Sunday moves to the following Monday, and a weekday start
            // stays as it is.
            return BuildOccurrenceForStartDate(SkipWeekend(recurrence.PatternStartDate), recurrence.Template);
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            // From Friday the 5th, the next day is Saturday the 6th, which is skipped to Monday
            // the 8th.
            return BuildOccurrenceForStartDate(SkipWeekend(previousOccurenceStart.AddDays(1)), recurrence.Template);
        }

        private static DateTime SkipWeekend(DateTime date)
        {
            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                date = date.AddDays(1);
            }
            return date;
        }

        public override bool Equals(RecurrencePattern other)
        {
            // This pattern has no settings, so any two instances are equal.
            return other is DailyWeekdayRecurrencePattern;
        }
    }
}
