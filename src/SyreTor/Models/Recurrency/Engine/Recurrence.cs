/*
 * Concrete recurrence patterns that compute occurrence ranges one at a time. GetFirstOccurrence
 * finds the earliest occurrence for a Recurrence, and each GetNextOccurrence call derives the next
 * one from the previous start. Every result goes through BuildOccurrenceForStartDate, which keeps
 * only the date chosen here and takes the time of day and length from the recurrence template. The
 * specific-dates and yearly-by-day patterns hold mutable state that the first-occurrence call
 * sets, so their occurrences must be produced in order starting from that call. Equals compares
 * the defining settings of two patterns of the same concrete type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SyreTor.Models.Recurrency.Engine
{ 
    public class SpecificDatesRecurrencePattern : RecurrencePattern
    {
        private readonly List<DateTime> _dates;
        /// <summary>
        /// Counts the occurrences handed out since the last GetFirstOccurrence; after the
        /// increment, the next date is _dates[_occurencesCreated - 1]. Every enumeration of this
        /// instance shares this counter.
        /// </summary>
        private int _occurencesCreated;

        public IEnumerable<DateTime> Dates
        {
            get { return _dates; }
        }

        public SpecificDatesRecurrencePattern(IEnumerable<DateTime> specificDates)
        {
            // Duplicates are removed and the dates sorted ascending, so occurrences come out in
            // date order whatever order the caller passed. The emptiness check runs on this final
            // list.
            _dates = new List<DateTime>(specificDates.Distinct().OrderBy(x => x));

            if (_dates.Count == 0)
            {
                throw new ArgumentException("At least one date must be specified", "specificDates");
            }
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            // Resetting the counter restarts the sequence. DateTime.MinValue is passed only
            // because GetNextOccurrence ignores the previous start in this pattern.
            _occurencesCreated = 0;
            return GetNextOccurrence(DateTime.MinValue, recurrence);
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            _occurencesCreated++;
            // Returns null once every date is used: with three dates, the fourth and later calls
            // get null.
            if (_occurencesCreated <= _dates.Count)
            {
                return BuildOccurrenceForStartDate(_dates[_occurencesCreated - 1], recurrence.Template);
            }
            return null;
        }

        public override bool Equals(RecurrencePattern other)
        {
            var otherSpecificDatesPattern = other as SpecificDatesRecurrencePattern;
            if (otherSpecificDatesPattern != null)
            {
                // Both lists are distinct and sorted, so SequenceEqual compares them as sets of
                // dates.
                return Dates.SequenceEqual(otherSpecificDatesPattern.Dates);
            }
            return false;
        }
    }

    public class WeeklyRecurrencePattern : RecurrencePattern
    {
        private readonly int _weeklyInterval;
        private readonly DaysOfWeekSelection _daysOfWeek;

        public int WeeklyInterval
        {
            get { return _weeklyInterval; }
        }

        public DaysOfWeekSelection DaysOfWeek
        {
            get { return _daysOfWeek; }
        }

        public WeeklyRecurrencePattern(int weeklyInterval, DaysOfWeekSelection daysOfWeek)
        {
            if (weeklyInterval < 1)
            {
                throw new ArgumentException("The interval must be greater than 0.");
            }

            if (daysOfWeek.NoDaysSelected())
            {
                throw new ArgumentException("At least one day must be selected");
            }

            _weeklyInterval = weeklyInterval;
            _daysOfWeek = daysOfWeek;
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            DayOfWeek patternStartDay = recurrence.PatternStartDate.DayOfWeek;
            // If the pattern start falls on a selected weekday, it is the first occurrence;
            // otherwise the search moves on to the next selected day after it.
            if (_daysOfWeek.IsSelected(patternStartDay))
            {
                return BuildOccurrenceForStartDate(recurrence.PatternStartDate, recurrence.Template);
            }
            
            return GetNextOccurrence(recurrence.PatternStartDate, recurrence);
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            DayOfWeek previousOccurenceDayOfWeek = previousOccurenceStart.DayOfWeek;

            //determine next day of week and days since previous occurence
            DayOfWeek nextDayOfWeek = _daysOfWeek.Next(previousOccurenceDayOfWeek);
            int daysToAdd = 0;
            // DayOfWeek runs from Sunday (0) to Saturday (6). A next day at or before the previous
            // one therefore means the week wraps, and only then are the skipped weeks of the
            // interval added. With a single selected day the two are equal, so every step wraps.
            // Example: interval 2, Monday and Friday selected, previous Friday: Monday is below
            // Friday, so 7 days are added before Next picks the Monday.
            if (previousOccurenceDayOfWeek >= nextDayOfWeek)
            {
                daysToAdd = 7 * (_weeklyInterval - 1);
            }

            //Jump forward to next occurence week and select day of week
            DateTime nextOccurenceStartDate = previousOccurenceStart.AddDays(daysToAdd).Next(nextDayOfWeek);
            return BuildOccurrenceForStartDate(nextOccurenceStartDate, recurrence.Template);
        }

        public override bool Equals(RecurrencePattern other)
        {
            var otherWeeklyPattern = other as WeeklyRecurrencePattern;
            if (otherWeeklyPattern != null)
            {
                return WeeklyInterval == otherWeeklyPattern.WeeklyInterval &&
                    DaysOfWeek.Equals(otherWeeklyPattern.DaysOfWeek);
            }
            return false;
        }
    }

    public class YearlyNthRecurrencePattern : NthRecurrencePattern
    {
        private readonly int _month;
        private readonly int _yearlyInterval;

        public int Month
        {
            get { return _month; }
        }

        public int YearlyInterval
        {
            get { return _yearlyInterval; }
        }

        public YearlyNthRecurrencePattern(IntervalPeriod intervalPeriod, DaySelection daySelection, int month, int yearlyInterval)
            : base(intervalPeriod, daySelection)
        {
            _month = month;
            _yearlyInterval = yearlyInterval;
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            DateTime yearStart = GetYearStart(recurrence.PatternStartDate);

            // _month is 1-based, so AddMonths(_month - 1) from January 1 lands on the first of
            // that month; for example, 3 gives March 1.
            DateTime monthStart = yearStart.AddMonths(_month - 1);
            DateTimeRange firstOccurence = GetOccurenceForMonth(monthStart, recurrence);

            // When the pattern starts after this year's occurrence, the first one is taken
            // _yearlyInterval years later instead.
            if (recurrence.PatternStartDate > firstOccurence.Start)
            {
                return GetNextOccurrence(firstOccurence.Start, recurrence);
            }
            return firstOccurence;
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            // Adding the interval before moving to January 1 makes the target year the previous
            // year plus the interval, whatever month the previous start fell in.
            DateTime yearStart = GetYearStart(previousOccurenceStart.AddYears(_yearlyInterval));
            
            DateTime monthStart = yearStart.AddMonths(_month - 1);
            return GetOccurenceForMonth(monthStart, recurrence);
        }

        private DateTime GetYearStart(DateTime dateInYear)
        {
            return new DateTime(dateInYear.Year, 1, 1);
        }

        public override bool Equals(RecurrencePattern other)
        {
            var otherYearlyPattern = other as YearlyNthRecurrencePattern;
            if (otherYearlyPattern != null)
            {
                return IntervalPeriod == otherYearlyPattern.IntervalPeriod &&
                    DaySelection.Equals(otherYearlyPattern.DaySelection) &&
                    Month == otherYearlyPattern.Month &&
                    YearlyInterval == otherYearlyPattern.YearlyInterval;
            }
            return false;
        }
    }

    public class YearlyRecurrencePattern : RecurrencePattern
    {
        private readonly int _month;
        /// <summary>
        /// Not readonly: GetFirstOccurrence may lower it to fit the month, and the lowered value is
        /// kept, so Day and Equals see it too.
        /// </summary>
        private int _day;
        private readonly int _yearlyInterval;

        public int Month
        {
            get { return _month; }
        }

        public int Day
        {
            get { return _day; }
        }

        public int YearlyInterval
        {
            get { return _yearlyInterval; }
        }

        public YearlyRecurrencePattern(int month, int day, int yearlyInterval)
        {
            _month = month;
            _day = day;
            _yearlyInterval = yearlyInterval;
        }

        public override bool Equals(RecurrencePattern other)
        {
            YearlyRecurrencePattern otherYearlyPattern = other as YearlyRecurrencePattern;
            if (otherYearlyPattern != null)
            {
                return (Month == otherYearlyPattern.Month &&
                    Day == otherYearlyPattern.Day &&
                    YearlyInterval == otherYearlyPattern.YearlyInterval);
            }
            return false;
        }

        protected internal override DateTimeRange GetFirstOccurrence(Recurrence recurrence)
        {
            int daysInMonth = DateTime.DaysInMonth(recurrence.PatternStartDate.Year, _month);
            // Clamps the day to the month's length in the pattern start's year; for example, month
            // 2 and day 30 in a non-leap year become 28, and 28 stays stored for later calls.
            if (_day > daysInMonth)
            {
                _day = daysInMonth;
            }
            DateTime firstOccurrenceDate = new DateTime(recurrence.PatternStartDate.Year, _month, _day);

            // A pattern start after this year's date moves the first occurrence on by
            // _yearlyInterval years.
            if (recurrence.PatternStartDate > firstOccurrenceDate)
            {
                return GetNextOccurrence(firstOccurrenceDate, recurrence);
            }
            
            return BuildOccurrenceForStartDate(firstOccurrenceDate, recurrence.Template);
        }

        protected internal override DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence)
        {
            // Each step adds whole years to the previous start. DateTime.AddYears turns February
            // 29 into February 28 in a non-leap target year, and later steps continue from that
            // day.
            DateTime nextOccurence = previousOccurenceStart.AddYears(_yearlyInterval);
            return BuildOccurrenceForStartDate(nextOccurence, recurrence.Template);
        }
    }
}
