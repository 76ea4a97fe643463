using System;

namespace SyreTor.Models.Recurrency
{
    /// <summary>
    /// Either one day of the week or a kind of day (any day, a weekday, a weekend day).
    /// </summary>
    public class DaySelection : IEquatable<DaySelection>
    {
        private readonly DayOfWeek? _dayOfWeek;
        private readonly DayKind? _dayKind;

        public DaySelection(DayOfWeek dayOfWeek)
        {
            _dayOfWeek = dayOfWeek;
        }

        public DaySelection(DayKind dayKind)
        {
            _dayKind = dayKind;
        }

        /// <summary>
        /// True for the plain any-day selection.
        /// </summary>
        public bool IsDayKind()
        {
            return _dayKind == DayKind.Day;
        }

        internal bool Includes(DayOfWeek day)
        {
            if (_dayOfWeek.HasValue)
            {
                return _dayOfWeek == day;
            }
            var weekend = day == DayOfWeek.Saturday || day == DayOfWeek.Sunday;
            return _dayKind == DayKind.Day || (_dayKind == DayKind.WeekendDay) == weekend;
        }

        public bool Equals(DaySelection other)
        {
            return other != null && _dayOfWeek == other._dayOfWeek && _dayKind == other._dayKind;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DaySelection);
        }

        public override int GetHashCode()
        {
            return _dayOfWeek.GetHashCode() ^ (_dayKind.GetHashCode() << 4);
        }
    }
}
