/*
 * Extension helpers for DateTime: clamping to bounds one year inside the SqlDateTime range,
 * truncating and rounding to hours, minutes and minute grids, comparing against nullable bounds,
 * and moving values between UTC, a TimeZoneInfo and SQL-ready UTC. MinDate and MaxDate are set
 * once in the static constructor and read by the capping methods. The rounding-up methods call the
 * matching round-down method first and then step forward. Most results keep the input's Kind,
 * while the zone and database conversions relabel or convert it explicitly.
 */
using System.Data.SqlTypes;
using System.Xml;
using Tallerel;

namespace System
{
    public static class DateTimeExtensions
    {
        public readonly static DateTime MinDate;

        static DateTimeExtensions()
        {
            // Each bound is midnight one year inside its SqlDateTime limit, so a bound plus a time
            // of day added back by the capping methods stays in SQL range.
            MinDate = SqlDateTime.MinValue.Value.AddYears(1).Date;
            MaxDate = SqlDateTime.MaxValue.Value.AddYears(-1).Date;
        }

        public readonly static DateTime MaxDate;

        /// <summary>
        /// Counts full weeks, plus one if the leftover days reach back to the weekday. Example:
        /// start on a Monday at midnight and end ten days later on a Thursday, with day Tuesday.
        /// That is 1 week, remainder 3, and Thursday minus Tuesday is 2; since 3 &gt; 2 the result
        /// is 2. For Monday the start is not counted, giving 1, and for Thursday the end is
        /// counted, giving 2.
        /// </summary>
        public static int CountDayOfWeekOccurrences(DayOfWeek day, DateTime start, DateTime end)
        {
            var spanDays = end - start;
            int dayCount = (int)Math.Floor(spanDays.TotalDays / 7);
            // A partial leftover day is truncated, so times of day can change the count.
            int remainder = (int)(spanDays.TotalDays % 7);
            int sinceLastDay = (int)end.DayOfWeek - (int)day;
            if (sinceLastDay < 0) sinceLastDay += 7;
            if (remainder > sinceLastDay) dayCount++;
            return dayCount;
        }

        public static string ToFormatedString(this DateTime value)
        {
            return $"{value.Day}-{value.Month}-{value.Year}";
        }

        /// <summary>
        /// Picks a phrase from elapsed seconds, with cut-offs at 1 and 2 minutes, 45 and 90
        /// minutes, 1 and 2 days, 30 days and 360 days. Counts come from the matching TimeSpan
        /// component, so 3 hours 40 minutes prints 3 hours ago.
        /// </summary>
        public static string PrintTimeAgo(this DateTime value)
        {
            //Convert to UTC time if it's local. Otherwise no actions.
            if (value.Kind == DateTimeKind.Local)
                value = value.ToUniversalTime();

            // Unspecified values are treated as UTC. A future time gives a negative delta.
            var ts = new TimeSpan(DateTime.UtcNow.Ticks - value.Ticks);
            var deltaSeconds = ts.TotalSeconds;

            if (deltaSeconds < 0d)
            {
                return "not yet";
            }

            if (deltaSeconds < 60d)
            {
                return ts.Seconds == 1 ? "one second ago" : ts.Seconds + " seconds ago";
            }

            if (deltaSeconds < 120d)
            {
                return "a minute ago";
            }

            if (deltaSeconds < 2700d)
            {
                return ts.Minutes + " minutes ago";
            }

            if (deltaSeconds < 5400d)
            {
                return "an hour ago";
            }

            if (deltaSeconds < 86400d)
            {
                return ts.Hours + " hours ago";
            }

            if (deltaSeconds < 172800d)
            {
                return "yesterday";
            }

            if (deltaSeconds < 2592000d)
            {
                return ts.Days + " days ago";
            }

            if (deltaSeconds < 31104000d)
            {
                // Months are whole 30-day blocks: 75 days gives 2 months, while 30 to 59 days
                // print one month ago.
                var months = Convert.ToInt32(Math.Floor((double)ts.Days / 30));
                return months > 1 ? months + " months ago" : "one month ago";
            }

            // Years are whole 365-day blocks; 360 to 364 days give 0, which like 1 prints one year
            // ago.
            var years = Convert.ToInt32(Math.Floor((double)ts.Days / 365));
            return years > 1 ? years + " years ago" : "one year ago";
        }

        public static string ToTimeValue(this DateTime dateTime)
        {
            // Only minutes are zero-padded, so 9:05 gives 905 and 14:30 gives 1430.
            var hours = dateTime.Hour.ToString();
            var minutes = dateTime.Minute.ToString();

            if (minutes.Length == 1)
            {
                minutes = "0" + minutes;
            }

            return hours + minutes;
        }

        public static string ToRfc3329TimeStamp(this DateTime utc)
        {
            // UTC mode converts a Local value to UTC before formatting.
            return XmlConvert.ToString(utc, XmlDateTimeSerializationMode.Utc);
        }

        /// <summary>
        /// Rebuilds the value with everything below the chosen unit zeroed, including
        /// sub-millisecond ticks, and keeps the same Kind. A precision not listed returns the input
        /// unchanged.
        /// </summary>
        public static DateTime Precision(this DateTime value, DateTimePrecision precision)
        {
            switch (precision)
            {
                case DateTimePrecision.Hour:
                    return new DateTime(value.Year, value.Month, value.Day, value.Hour, 0, 0, 0, value.Kind);
                case DateTimePrecision.Minute:
                    return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, 0, value.Kind);
                case DateTimePrecision.Second:
                    return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, 0, value.Kind);
            }

            return value;
        }

        public static DateTimeRange ToPeriod(this DateTime dateTime)
        {
            return new DateTimeRange(dateTime);
        }

        /// <summary>
        /// Clamps only the date: a value before MinDate at 08:30 becomes MinDate at 08:30 with its
        /// own Kind, and the same holds above MaxDate. Comparisons use ticks and ignore Kind.
        /// </summary>
        public static DateTime CapToSqlDateTimeBounds(this DateTime dateTime)
        {
            if (dateTime >= MinDate && dateTime <= MaxDate)
                return dateTime;

            if (dateTime < MinDate)
                return DateTime.SpecifyKind(MinDate.Add(dateTime.TimeOfDay), dateTime.Kind);

            return DateTime.SpecifyKind(MaxDate.Add(dateTime.TimeOfDay), dateTime.Kind);
        }

        public static DateTime CapToMinDate(this DateTime dateTime)
        {
            if (dateTime >= MinDate) return dateTime;
            return DateTime.SpecifyKind(MinDate.Add(dateTime.TimeOfDay), dateTime.Kind);
        }

        /// <summary>
        /// Floors the minute to a multiple of the interval counted from the top of the hour and
        /// zeroes the seconds. Example: 10:47:30 with 20 gives 47 - 7 = 40, so 10:40:00. With 25
        /// the grid restarts each hour, so 10:55 gives 10:50.
        /// </summary>
        public static DateTime RoundToLowestMinuteInterval(this DateTime dateTime, int minutes)
        {
            if (minutes < 1 || minutes > 59) throw new ArgumentOutOfRangeException(nameof(minutes));

            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute - dateTime.Minute % minutes, 0, dateTime.Kind);
        }

        /// <summary>
        /// Rounds up unless the value already sits on the grid with zero seconds and milliseconds.
        /// With 20, 10:47 floors to 10:40 and becomes 11:00, and so does 10:40:00.001.
        /// </summary>
        public static DateTime RoundToNextMinuteInterval(this DateTime dateTime, int minutes)
        {
            var roundedDateTime = RoundToLowestMinuteInterval(dateTime, minutes);
            if (dateTime != roundedDateTime)
            {
                roundedDateTime = roundedDateTime.AddMinutes(minutes);
            }
            return roundedDateTime;
        }

        public static DateTime RoundToLowestQuarterHour(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute - dateTime.Minute % 15, 0, dateTime.Kind);
        }

        public static DateTime RoundToNextQuarterHour(this DateTime dateTime)
        {
            return RoundToNextMinuteInterval(dateTime, 15);
        }

        public static DateTime RoundToNearestQuarterHour(this DateTime dateTime)
        {
            var roundDownValue = RoundToLowestQuarterHour(dateTime);
            var diffInMinutes = (roundDownValue - dateTime).TotalMinutes;
            // diffInMinutes is zero or negative: 10:07:29 gives about -7.48 and rounds down to
            // 10:00, while 10:07:30 gives exactly -7.5 and rounds up to 10:15.
            return (diffInMinutes > -7.5) ? roundDownValue : roundDownValue.AddMinutes(15);
        }

        public static DateTime RoundToNearestMinute(this DateTime dateTime)
        {
            var returnValue = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0, dateTime.Kind);
            // Only seconds and milliseconds are compared, so exactly 30.000 seconds rounds down
            // and 30.001 rounds up.
            var timeSpan = new TimeSpan(0, 0, 0, dateTime.Second, dateTime.Millisecond);
            if (timeSpan > TimeSpan.FromSeconds(30))
            {
                returnValue = returnValue.AddMinutes(1);
            }
            return returnValue;
        }

        public static bool IsBefore(this DateTime dateTime, DateTime input)
        {
            return dateTime < input;
        }

        public static bool IsAfter(this DateTime dateTime, DateTime input)
        {
            return dateTime > input;
        }

        public static bool IsBeforeOrEqual(this DateTime dateTime, DateTime input)
        {
            return dateTime <= input;
        }

        public static bool IsAfterOrEqual(this DateTime dateTime, DateTime input)
        {
            return dateTime >= input;
        }

        /// <summary>
        /// A null bound counts as unbounded: MaxValue for the before checks and MinValue for the
        /// after checks. As a result, IsBeforeOrEqual and IsAfterOrEqual with null are always true.
        /// </summary>
        public static bool IsBefore(this DateTime dateTime, DateTime? input)
        {
            return IsBefore(dateTime, input ?? DateTime.MaxValue);
        }

        public static bool IsAfter(this DateTime dateTime, DateTime? input)
        {
            return IsAfter(dateTime, input ?? DateTime.MinValue);
        }

        public static bool IsBeforeOrEqual(this DateTime dateTime, DateTime? input)
        {
            return IsBeforeOrEqual(dateTime, input ?? DateTime.MaxValue);
        }

        public static bool IsAfterOrEqual(this DateTime dateTime, DateTime? input)
        {
            return IsAfterOrEqual(dateTime, input ?? DateTime.MinValue);
        }

        /// <summary>
        /// TimeZoneInfo.ConvertTimeFromUtc rejects Local-kind input and reads Unspecified as UTC.
        /// </summary>
        public static DateTime UtcDateTimeAs(this DateTime dateTime, TimeZoneInfo timeZoneInfo)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeZoneInfo);
        }

        public static DateTime StartOfDay(this DateTime dateTime)
        {
            return dateTime.Date;
        }

        public static DateTime EndOfDay(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, 999, dateTime.Kind);
        }

        public static DateTime StartOfWeek(this DateTime dateTime, DayOfWeek startOfWeek)
        {
            // Days since the last start-of-week day, kept in 0..6 by adding 7 first. A Wednesday
            // with Monday gives 2 and a Sunday with Monday gives 6; the result is that day at
            // midnight.
            var diff = (7 + (dateTime.DayOfWeek - startOfWeek)) % 7;
            return dateTime.AddDays(-1 * diff).Date;
        }

        public static DateTime CapToSystemLocalTime(this DateTime dateTime, TimeZoneInfo timezoneInfo)
        {
            // Returns the later of the value and the zone's current time. The current time is read
            // twice, so the one returned can differ slightly from the one compared.
            return dateTime > SystemTime.DateTimeNow(timezoneInfo) ? dateTime : SystemTime.DateTimeNow(timezoneInfo);
        }

        public static DateTime CapToSystemTime(this DateTime dateTime)
        {
            return dateTime > SystemTime.UtcNow() ? dateTime : SystemTime.UtcNow();
        }

        public static DateTime NextQuarterHour(this DateTime dateTime)
        {
            // An exact quarter still advances: 10:15 gives 10:30, and 10:00 gives 10:15. A result
            // of 60 rolls over to the next hour, and 23:50 becomes midnight of the next day.
            var minutes = GetNextQuarterHour(dateTime.TimeOfDay.Minutes);
            // Seconds and milliseconds are dropped, so 10:07:45 gives 10:15:00, and Date keeps the
            // Kind.
            var timeSpan = new TimeSpan(dateTime.TimeOfDay.Hours, 0, 0).AddMinutes(minutes);
            return dateTime.Date.Add(timeSpan);
        }

        public static DateTime NextHour(this DateTime dateTime)
        {
            var timeSpan = dateTime.TimeOfDay.NextHour();
            return dateTime.Date.Add(timeSpan);
        }

        private static int GetNextQuarterHour(int minutes)
        {
            if (minutes < 0 || minutes > 59)
                throw new ArgumentException(@"Argument does not represent minutes");
            if (minutes < 15)
                return 15; 
            if (minutes < 30)
                return 30; 
            if (minutes < 45)
                return 45; 
            return 60;
        }

        /// <summary>
        /// A null zone returns the value unchanged. Otherwise the ticks are relabelled UTC without
        /// shifting, so a Local value is read as UTC rather than converted.
        /// </summary>
        public static DateTime ToUserTime(this DateTime dateTime, TimeZoneInfo info)
        {
            if (info == null)
            {
                return dateTime;
            }
            dateTime = new DateTime(dateTime.Ticks, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeFromUtc(dateTime, info);
        }

        public static DateTime ToDbTime(this DateTime dateTime)
        {
            // ToUniversalTime treats Unspecified as machine-local time and leaves Utc unchanged.
            return dateTime.ToUniversalTime();
        }

        public static DateTime ToDbTime(this DateTime dateTime, TimeZoneInfo info)
        {
            if (info == null)
            {
                return dateTime;
            }
            // Relabelling as Unspecified makes ConvertTimeToUtc read the ticks as wall-clock time
            // in the given zone. A time in a skipped daylight-saving hour makes it throw.
            dateTime = new DateTime(dateTime.Ticks, DateTimeKind.Unspecified);
            return TimeZoneInfo.ConvertTimeToUtc(dateTime, info);
        }

        public static DateTime RemoveMinutesAndSeconds(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0, dateTime.Kind);
        }

        public static DateTimeWithZone InTimeZone(this DateTime dateTime, TimeZoneInfo timeZone)
        {
            return dateTime.Kind == DateTimeKind.Utc ? DateTimeWithZone.FromUtc(dateTime, timeZone) : new DateTimeWithZone(dateTime, timeZone);
        }

        public static DateTimeWithZone InLocalTimeZone(this DateTime dateTime)
        {
            return dateTime.InTimeZone(TimeZoneInfoHelper.Local);
        }

        public static Date ToDate(this DateTime dateTime)
        {
            return new Date(dateTime);
        }

        /// <summary>
        /// The next such day strictly after the given one, at the same time of day.
        /// </summary>
        public static DateTime Next(this DateTime dateTime, DayOfWeek dayOfWeek)
        {
            // Adding 7 keeps the count in 0..6, and zero becomes a full week: Wednesday to Friday
            // is (5 - 3 + 7) % 7 = 2 days.
            var days = ((int)dayOfWeek - (int)dateTime.DayOfWeek + 7) % 7;
            return dateTime.AddDays(days == 0 ? 7 : days);
        }

        public static DateTime ToSqlUniversalTime(this DateTime dateTime)
        {
            var utc = dateTime.Kind != DateTimeKind.Utc ? dateTime.ToUniversalTime() : dateTime;
            // default(DateTime) bypasses SqlDateTime, whose constructor throws below its minimum.
            // Other values pass through it and are rounded to the SQL datetime precision of 1/300
            // second.
            return dateTime == default(DateTime)
                ? DateTime.SpecifyKind(utc, DateTimeKind.Utc)
                : DateTime.SpecifyKind(new SqlDateTime(utc).Value, DateTimeKind.Utc);
        }
    }
}
