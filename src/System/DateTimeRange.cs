/*
 * A closed DateTime interval built on Range<DateTime>, treated as empty whenever Start is after
 * End. Ranges order by Start and then End, and that ordering drives Gap, IsContiguous and
 * Combination, which sort their input arrays in place. Gap and Abuts step in whole days, so two
 * ranges abut when they do not overlap and the later one starts less than two days after the
 * earlier one ends. All empty ranges are equal to one another and share a hash code, and the
 * moving and resizing methods return new instances.
 */
using System;
using System.Runtime.Serialization;

namespace System
{
    [Serializable]
    public sealed class DateTimeRange : Range<DateTime>,
                                        IComparable<DateTimeRange>,
                                        IEquatable<DateTimeRange>
    {  
        /// <summary>
        /// Start after End makes this range empty, and any empty range compares equal to it.
        /// </summary>
        public static DateTimeRange EMPTY = 
            new DateTimeRange(new DateTime(2000, 4, 1), new DateTime(2000, 1, 1));

        private DateTimeRange() {}

        public DateTimeRange(DateTimeRange period)
            : base(period.Start, period.End) {}

        public DateTimeRange(DateTime time)
            : base(time, time) { }
        
        public DateTimeRange(DateTime start, DateTime end)
            : base(start, end) {}

        private DateTimeRange(SerializationInfo info, StreamingContext context)
            : base(info, context) {}

        public static DateTimeRange UpTo(DateTime end)
        {
            return new DateTimeRange(DateTime.MinValue, end);
        }

        public static DateTimeRange StartingOn(DateTime start)
        {
            return new DateTimeRange(start, DateTime.MaxValue);
        }

        public bool IsEmpty()
        {
            return Start > End;
        }

        /// <summary>
        /// Length in whole minutes, truncated and capped at int.MaxValue; an empty range gives
        /// zero.
        /// </summary>
        public int Duration
        {
            get
            {
                var timespanMinutes = DurationTimeSpan.TotalMinutes;
                return timespanMinutes > int.MaxValue ? int.MaxValue : (int)timespanMinutes;
            }
        }

        public TimeSpan DurationTimeSpan {
            get
            {
                return IsEmpty() ? TimeSpan.Zero : End.Subtract(Start);
            }
        }

        public bool Includes(DateTime arg)
        {
            return (arg >= Start && arg <= End);
        }

        public bool Overlaps(DateTimeRange arg)
        {
            // True when either endpoint of this range lies in arg, or when this range contains all
            // of arg. Because Includes is inclusive, ranges sharing just one endpoint instant
            // count as overlapping.
            return arg.Includes(Start) || arg.Includes(End) || Includes(arg);
        }

        public bool Includes(DateTimeRange arg)
        {
            return Includes(arg.Start) && Includes(arg.End);
        }

        /// <summary>
        /// Returns EMPTY for overlapping ranges; otherwise it orders the two and spans from one day
        /// after the first ends to one day before the second starts. Example: a first range ending
        /// at midnight of day 10 and a second starting at midnight of day 13 give day 11 to day 12.
        /// If the second starts on day 11, the result runs from day 11 to day 10 and is empty.
        /// </summary>
        public DateTimeRange Gap(DateTimeRange arg)
        {
            if (Overlaps(arg)) return EMPTY;
    
            DateTimeRange first, second;
            if (CompareTo(arg) < 0) {
                first  = this;
                second = arg;
            }
            else
            {
                first = arg;
                second = this;
            }
    
            return new DateTimeRange(first.End.AddDays(1),
                                 second.Start.AddDays(-1));
        }

        public bool Abuts(DateTimeRange arg)
        {
            // Because Gap works in days, ranges ending at 10:00 and restarting at 11:00 the same
            // day abut, as does any non-overlapping pair less than two days apart.
            return !Overlaps(arg) && Gap(arg).IsEmpty();
        }

        public bool PartitionedBy(DateTimeRange[] args)
        {
            if (!IsContiguous(args)) return false;
            return Equals(Combination(args));
        }

        /// <summary>
        /// Sorts args in place, then spans from the earliest Start to the End of the last piece. An
        /// empty array passes IsContiguous but then indexes args[0] and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static DateTimeRange Combination(DateTimeRange[] args)
        {
            Array.Sort(args, (lhs, rhs) => lhs.CompareTo(rhs));
            if (!IsContiguous(args)) throw new ArgumentException("Unable to combine date ranges");
            return new DateTimeRange(args[0].Start, args[args.Length-1].End);
        }

        public static bool IsContiguous(DateTimeRange[] args)
        {
            Array.Sort(args, (lhs,rhs) => lhs.CompareTo(rhs));
            for (var i=0; i<args.Length-1; i++)
            {
                if (!args[i].Abuts(args[i+1]))
                return false;
            }
            return true;
        }

        public DateTimeRange Move(TimeSpan offset)
        {
            return new DateTimeRange(Start.Add(offset), End.Add(offset));
        }

        public DateTimeRange Extend(TimeSpan value)
        {
            return new DateTimeRange(Start, End.Add(value));
        }

        /// <summary>
        /// Retracting by more than the length leaves End before Start, so the result is empty.
        /// </summary>
        public DateTimeRange Retract(TimeSpan value)
        {
            return new DateTimeRange(Start, End.Subtract(value));
        }

        /// <summary>
        /// Limits the length measured from Start. A range already within the cap, including an
        /// empty one whose difference is negative, comes back as a copy with the same bounds.
        /// </summary>
        public DateTimeRange Cap(TimeSpan value)
        {
            if (value < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(value), "Cap must be non-negative");
            if (End.Subtract(Start) > value)
            {
                return new DateTimeRange(Start, Start.Add(value));
            }
            return new DateTimeRange(Start, End);
        }

        public DateTimeRangeWithZone ToZonedRange(TimeZoneInfo timeZone)
        {
            var start = Start.Kind == DateTimeKind.Utc
                ? DateTimeWithZone.FromUtc(Start, timeZone)
                : new DateTimeWithZone(Start, timeZone);

            var end = End.Kind == DateTimeKind.Utc
                ? DateTimeWithZone.FromUtc(End, timeZone)
                : new DateTimeWithZone(End, timeZone);

            return new DateTimeRangeWithZone(start, end);
        }

        public override string ToString()
        {
            return IsEmpty() ? "Empty Date Range"                             
                             : Start + " - " + End;
        }

        public override bool Equals(Object obj)
        {
            var range = obj as DateTimeRange;
            return range == null
                ? obj is DateTime time && Equals(new DateTimeRange(time, time)) 
                : Equals(range);
        }

        public bool Equals(DateTimeRange other)
        {
            if (Object.ReferenceEquals(other, null)) return false;

            // Any two empty ranges are equal whatever their bounds, which matches the shared hash
            // in GetHashCode.
            if (End < Start && other.End < other.Start) return true;

            // DateTime.Equals compares ticks only, so bounds that differ just in Kind are equal.
            return Start.Equals(other.Start) && 
                   End.Equals(other.End);
        }

        public static bool operator == (DateTimeRange period1, DateTimeRange period2)
        {
            if (Object.ReferenceEquals(period1, null))
            {
                return Object.ReferenceEquals(period2, null);
            }
    
            return period1.Equals(period2);
        }

        public static bool operator != (DateTimeRange period1, DateTimeRange period2)
        {
            return !(period1 == period2);
        }

        public override int GetHashCode()
        {
            return IsEmpty() ? "Empty Date Range".GetHashCode() 
                             : (Start + "-" + End).GetHashCode();
        }

        /// <summary>
        /// Orders by Start and breaks ties on End.
        /// </summary>
        public int CompareTo(DateTimeRange other)
        {
            return Start.Equals(other.Start) 
                       ? End.CompareTo(other.End) 
                       : Start.CompareTo(other.Start);
        }
    }
}
