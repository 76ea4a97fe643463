/*
 * Keeps a set of weekdays as seven flags indexed by the DayOfWeek value, Sunday at 0 through
 * Saturday at 6. The named properties, Select and IsSelected all read and write that one array.
 * Next walks forward from a day to the next flagged one, and equality and hashing both compare the
 * flags.
 */
using System;
using System.Linq;

namespace SyreTor.Models.Recurrency.Engine
{
    /// <summary>
    /// The days of the week that a weekly pattern repeats on.
    /// </summary>
    public class DaysOfWeekSelection : IEquatable<DaysOfWeekSelection>
    {
        // Indexed by DayOfWeek, Sunday first.
        private readonly bool[] _selected = new bool[7];

        public bool SundaySelected { get { return _selected[0]; } set { _selected[0] = value; } }
        public bool MondaySelected { get { return _selected[1]; } set { _selected[1] = value; } }
        public bool TuesdaySelected { get { return _selected[2]; } set { _selected[2] = value; } }
        public bool WednesdaySelected { get { return _selected[3]; } set { _selected[3] = value; } }
        public bool ThursdaySelected { get { return _selected[4]; } set { _selected[4] = value; } }
        public bool FridaySelected { get { return _selected[5]; } set { _selected[5] = value; } }
        public bool SaturdaySelected { get { return _selected[6]; } set { _selected[6] = value; } }

        public void Select(DayOfWeek day)
        {
            // Select only sets a flag; only the property setters clear one. A value outside 0 to 6
            // throws IndexOutOfRangeException.
            _selected[(int)day] = true;
        }

        public bool IsSelected(DayOfWeek day)
        {
            return _selected[(int)day];
        }

        public bool NoDaysSelected()
        {
            return !_selected.Any(x => x);
        }

        /// <summary>
        /// The next selected day after the given one, wrapping round the week; the day itself when
        /// it is the only one selected.
        /// </summary>
        public DayOfWeek Next(DayOfWeek day)
        {
            for (var i = 1; i <= 7; i++)
            {
                // Example: Friday (5) with i = 3 gives 8 % 7 = 1, Monday. At i = 7 the day itself
                // is checked last.
                var next = (DayOfWeek)(((int)day + i) % 7);
                if (IsSelected(next))
                {
                    return next;
                }
            }
            // Reached only when no flag is set, which NoDaysSelected reports beforehand.
            throw new InvalidOperationException("No day is selected.");
        }

        public bool Equals(DaysOfWeekSelection other)
        {
            return other != null && _selected.SequenceEqual(other._selected);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DaysOfWeekSelection);
        }

        public override int GetHashCode()
        {
            // Each selected day adds the bit 1 << index, giving a mask from 0 to 127; Monday and
            // Wednesday give 2 + 8 = 10.
            return _selected.Select((x, i) => x ? 1 << i : 0).Sum();
        }
    }
}
