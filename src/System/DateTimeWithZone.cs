/*
 * Pairs a clock time with a TimeZoneInfo, and marks the time Unspecified so it reads as that
 * zone's wall-clock time. The properties are read-only, so every helper returns a new value.
 * DateTimeRangeWithZone spans two such values.
 */
using Tallerel;

namespace System
{
    /// <summary>
    /// A wall-clock time in a time zone.
    /// </summary>
    [Serializable]
    public class DateTimeWithZone
    {
        public DateTimeWithZone(DateTime localTime, TimeZoneInfo timeZone)
        {
            LocalTime = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
            TimeZone = timeZone;
        }

        public DateTime LocalTime { get; }

        public TimeZoneInfo TimeZone { get; }

        public static DateTimeWithZone FromUtc(DateTime utcTime, TimeZoneInfo timeZone)
        {
            // A utcTime of kind Local makes ConvertTimeFromUtc throw an ArgumentException.
            return new DateTimeWithZone(TimeZoneInfo.ConvertTimeFromUtc(utcTime, timeZone), timeZone);
        }

        public static DateTimeWithZone CreateFromUtc(DateTime utcTime, TimeZoneInfo timeZone)
        {
            return FromUtc(utcTime, timeZone);
        }

        public static DateTimeWithZone StartOfTodayInTimeZone(TimeZoneInfo timeZone)
        {
            return new DateTimeWithZone(timeZone.StartOfDay(SystemTime.DateTimeNow(timeZone)), timeZone);
        }

        public DateTimeWithZone GetDate()
        {
            return new DateTimeWithZone(LocalTime.Date, TimeZone);
        }

        public DateTimeWithZone AddDays(int days)
        {
            // Adds days to the clock time without converting between zones, so the hour stays
            // fixed across a daylight-saving change.
            return new DateTimeWithZone(LocalTime.AddDays(days), TimeZone);
        }
    }

    public class DateTimeRangeWithZone : Range<DateTimeWithZone>
    {
        public DateTimeRangeWithZone(DateTimeWithZone start, DateTimeWithZone end)
            : base(start, end) {}
    }
}
