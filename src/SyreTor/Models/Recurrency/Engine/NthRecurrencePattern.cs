using System;
using System.Linq;

namespace SyreTor.Models.Recurrency.Engine
{
    /// <summary>
    /// Base of the patterns that repeat on the first to fourth or the last selected day of a month.
    /// </summary>
    public abstract class NthRecurrencePattern : RecurrencePattern
    {
        private readonly IntervalPeriod _intervalPeriod;
        private readonly DaySelection _daySelection;

        public IntervalPeriod IntervalPeriod
        {
            get { return _intervalPeriod; }
        }

        public DaySelection DaySelection
        {
            get { return _daySelection; }
        }

        protected NthRecurrencePattern(IntervalPeriod intervalPeriod, DaySelection daySelection)
        {
            _intervalPeriod = intervalPeriod;
            _daySelection = daySelection;
        }

        /// <summary>
        /// The occurrence on the IntervalPeriod-th day of the month starting at monthStart that the
        /// day selection matches, at the template's time and for its duration.
        /// </summary>
        protected DateTimeRange GetOccurenceForMonth(DateTime monthStart, Recurrence recurrence)
        {
            var matchingDays = Enumerable.Range(0, DateTime.DaysInMonth(monthStart.Year, monthStart.Month))
                .Select(x => monthStart.AddDays(x))
                .Where(x => _daySelection.Includes(x.DayOfWeek))
                .ToList();
            var day = _intervalPeriod == IntervalPeriod.Last
                ? matchingDays.Last()
                : matchingDays[(int)_intervalPeriod - 1];
            return BuildOccurrenceForStartDate(day, recurrence.Template);
        }
    }

    /// <summary>
    /// Repeats on the nth chosen day of every MonthlyInterval-th month; the interval is stored
    /// without validation.
    /// </summary>
    public class MonthlyNthRecurrencePattern : NthRecurrencePattern
    {
        private readonly int _monthlyInterval;

        public int MonthlyInterval
        {
            get { return _monthlyInterval; }
        }

        public MonthlyNthRecurrencePattern(IntervalPeriod intervalPeriod, DaySelection daySelection, int monthlyInterval)
            : base(intervalPeriod, daySelection)
        {
            _monthlyInterval = monthlyInterval;
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            DateTime monthStart = recurrence.PatternStartDate.AddDays(1 - recurrence.PatternStartDate.Day);
            DateTimeRange firstOccurence = GetOccurenceForMonth(monthStart, recurrence);

            if (recurrence.PatternStartDate > firstOccurence.Start)
            {
                return GetNextOccurrence(firstOccurence.Start, recurrence);
            }
            return firstOccurence;
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            DateTime monthStart = new DateTime(previousOccurenceStart.Year, previousOccurenceStart.Month, 1).AddMonths(_monthlyInterval);
            return GetOccurenceForMonth(monthStart, recurrence);
        }

        public override bool Equals(RecurrencePattern other)
        {
            var otherMonthlyPattern = other as MonthlyNthRecurrencePattern;
            if (otherMonthlyPattern != null)
            {
                return IntervalPeriod == otherMonthlyPattern.IntervalPeriod &&
                    DaySelection.Equals(otherMonthlyPattern.DaySelection) &&
                    MonthlyInterval == otherMonthlyPattern.MonthlyInterval;
            }
            return false;
        }
    }
}
