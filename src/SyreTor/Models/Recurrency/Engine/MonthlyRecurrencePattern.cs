/*
 * Places each occurrence on a fixed day number of the month, clamped to the month's length, and
 * steps MonthlyInterval months at a time. GetFirstOccurrence falls through to GetNextOccurrence
 * when the day in the start month has already passed.
 */
using System;

namespace SyreTor.Models.Recurrency.Engine
{
    /// <summary>
    /// Repeats on a day number of every MonthlyInterval-th month; a day past a month's end falls on
    /// that month's last day. The interval is stored without validation.
    /// </summary>
    public class MonthlyRecurrencePattern : RecurrencePattern
    {
        private readonly int _day;
        private readonly int _monthlyInterval;

        public int Day
        {
            get { return _day; }
        }

        public int MonthlyInterval
        {
            get { return _monthlyInterval; }
        }

        public MonthlyRecurrencePattern(int day, int monthlyInterval)
        {
            _day = day;
            _monthlyInterval = monthlyInterval;
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            DateTime firstOccurrenceDate = GetDateInMonth(recurrence.PatternStartDate);

            // PatternStartDate is at midnight, so with Day 15 a start on the 15th is kept. A start
            // on the 20th lies after the 15th, so the first occurrence moves MonthlyInterval
            // months on.
            if (recurrence.PatternStartDate > firstOccurrenceDate)
            {
                return GetNextOccurrence(firstOccurrenceDate, recurrence);
            }
            return BuildOccurrenceForStartDate(firstOccurrenceDate, recurrence.Template);
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            // Only the year and month of the previous start are used, so its day and time of day
            // never carry into the next month.
            DateTime monthStart = new DateTime(previousOccurenceStart.Year, previousOccurenceStart.Month, 1).AddMonths(_monthlyInterval);
            return BuildOccurrenceForStartDate(GetDateInMonth(monthStart), recurrence.Template);
        }

        private DateTime GetDateInMonth(DateTime dateInMonth)
        {
            // Day 31 in a 30-day month gives the 30th, and in a leap-year February the 29th.
            int day = Math.Min(_day, DateTime.DaysInMonth(dateInMonth.Year, dateInMonth.Month));
            return new DateTime(dateInMonth.Year, dateInMonth.Month, day);
        }

        public override bool Equals(RecurrencePattern other)
        {
            var otherMonthlyPattern = other as MonthlyRecurrencePattern;
            if (otherMonthlyPattern != null)
            {
                // Two monthly patterns are equal only when both the day and the interval match.
                return Day == otherMonthlyPattern.Day && MonthlyInterval == otherMonthlyPattern.MonthlyInterval;
            }
            return false;
        }
    }
}
