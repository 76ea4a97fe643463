/*
 * Exercises the date helpers with fixed inputs and compares each result against a value worked out
 * by hand: rounding, weekday counting, SQL date bounds, relative-time text, zone conversion and
 * culture-based date formats. The relative-time facts read the real UTC clock, so they build their
 * inputs as offsets from a just-taken now rather than as fixed instants.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Tallerel.Tests.Dates
{
    public class DateTimeExtensionsTests
    {
        [Fact]
        public void Rounding()
        {
            // 10:37:20 is 7m20s past the half hour and 7m40s before the next quarter. Flooring to
            // 15 minutes and rounding to the nearest quarter both give 10:30, and rounding to the
            // nearest minute drops the 20 seconds.
            var time = new DateTime(2024, 3, 5, 10, 37, 20);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 30, 0), time.RoundToLowestMinuteInterval(15));
            Assert.Equal(new DateTime(2024, 3, 5, 10, 45, 0), time.RoundToNextQuarterHour());
            Assert.Equal(new DateTime(2024, 3, 5, 10, 30, 0), time.RoundToNearestQuarterHour());
            Assert.Equal(new DateTime(2024, 3, 5, 10, 37, 0), time.RoundToNearestMinute());
            Assert.Equal(new DateTime(2024, 3, 5, 10, 45, 0), time.NextQuarterHour());
            // A quarter-hour step past 23:45 rolls over into midnight of the following day.
            Assert.Equal(new DateTime(2024, 3, 6, 0, 0, 0), new DateTime(2024, 3, 5, 23, 50, 0).NextQuarterHour());
            // A time just past a quarter boundary still moves on to the next one: 10:15:30 goes to
            // 10:30, not back to 10:15.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 30, 0), new DateTime(2024, 3, 5, 10, 15, 30).NextQuarterHour());
            Assert.Equal(new DateTime(2024, 3, 5, 11, 0, 0), time.NextHour());
            Assert.Equal(new DateTime(2024, 3, 6, 0, 0, 0), new DateTime(2024, 3, 5, 23, 10, 0).NextHour());
            // A 60-minute interval is outside the accepted range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => time.RoundToLowestMinuteInterval(60));
        }

        [Fact]
        public void CountsAWeekdayAfterTheStartUpToTheEnd()
        {
            // The start is a Monday, and counting leaves out the start day but includes the end.
            // Over 13 days, Sundays fall on days 6 and 13. The Monday start is not counted within
            // 5 days, but the Monday 7 days later is.
            var monday = new DateTime(2024, 1, 1);
            Assert.Equal(2, DateTimeExtensions.CountDayOfWeekOccurrences(DayOfWeek.Sunday, monday, monday.AddDays(13)));
            Assert.Equal(0, DateTimeExtensions.CountDayOfWeekOccurrences(DayOfWeek.Monday, monday, monday.AddDays(5)));
            Assert.Equal(1, DateTimeExtensions.CountDayOfWeekOccurrences(DayOfWeek.Monday, monday, monday.AddDays(7)));
        }

        [Fact]
        public void SqlBounds()
        {
            // Hour 8 in year 1 lies below the SQL minimum, so the date is raised to MinDate while
            // the time of day and the UTC kind are kept.
            var tooEarly = new DateTime(1, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            var capped = tooEarly.CapToSqlDateTimeBounds();
            Assert.Equal(DateTimeExtensions.MinDate.AddHours(8), capped);
            Assert.Equal(DateTimeKind.Utc, capped.Kind);
            Assert.Equal(DateTimeExtensions.MaxDate, DateTime.MaxValue.Date.CapToSqlDateTimeBounds());
            var inside = new DateTime(2024, 1, 1);
            Assert.Equal(inside, inside.CapToSqlDateTimeBounds());
        }

        [Fact]
        public void TimeAgo()
        {
            var now = DateTime.UtcNow;
            // The expected wording is: 90 seconds reads as a minute, 10 minutes and a second as 10
            // minutes, 30 hours as yesterday, 95 days as 3 months and 800 days as 2 years.
            Assert.Equal("a minute ago", now.AddSeconds(-90).PrintTimeAgo());
            Assert.Equal("10 minutes ago", now.AddMinutes(-10).AddSeconds(-1).PrintTimeAgo());
            Assert.Equal("yesterday", now.AddHours(-30).PrintTimeAgo());
            Assert.Equal("3 months ago", now.AddDays(-95).PrintTimeAgo());
            Assert.Equal("2 years ago", now.AddDays(-800).PrintTimeAgo());
        }

        [Fact]
        public void FutureTimeIsNotYet()
        {
            var now = DateTime.UtcNow;
            // Any time after now prints "not yet" rather than a negative age.
            Assert.Equal("not yet", now.AddMinutes(10).PrintTimeAgo());
            Assert.Equal("9 minutes ago", now.AddMinutes(-9).AddSeconds(-1).PrintTimeAgo());
        }

        [Fact]
        public void UserAndDatabaseTime()
        {
            var zone = TimeZoneInfo.CreateCustomTimeZone("Plus2", TimeSpan.FromHours(2), "Plus2", "Plus2");
            var utc = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            // With a fixed +2 zone, 10:00 UTC becomes a 12:00 wall-clock value and ToDbTime
            // reverses it. A null zone hands the value back unchanged.
            var user = utc.ToUserTime(zone);
            Assert.Equal(new DateTime(2024, 3, 5, 12, 0, 0), user);
            Assert.Equal(utc, user.ToDbTime(zone));
            Assert.Equal(user, user.ToUserTime(null));
        }

        [Fact]
        public void InTimeZoneConvertsOnlyUtc()
        {
            var zone = TimeZoneInfo.CreateCustomTimeZone("Minus5", TimeSpan.FromHours(-5), "Minus5", "Minus5");
            var utc = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            // A UTC value is shifted into the zone. A value of unspecified kind is taken as
            // already being wall-clock time there, so it is kept as is, with the given zone object
            // attached.
            Assert.Equal(new DateTime(2024, 3, 5, 5, 0, 0), utc.InTimeZone(zone).LocalTime);
            var wallClock = new DateTime(2024, 3, 5, 10, 0, 0);
            var zoned = wallClock.InTimeZone(zone);
            Assert.Equal(wallClock, zoned.LocalTime);
            Assert.Same(zone, zoned.TimeZone);
            // ToDate drops the time of day, so converting back yields midnight.
            Assert.Equal(new DateTime(2024, 3, 5), wallClock.ToDate().ToDateTime());
        }

        [Fact]
        public void DateFormatInfoFollowsTheCultureOrder()
        {
            // A day-first culture and a month-first culture give the two orders of the short
            // pattern.
            var dayFirst = new DateFormatInfo(new CultureInfo("en-GB").DateTimeFormat);
            var monthFirst = new DateFormatInfo(new CultureInfo("en-US").DateTimeFormat);
            var date = new DateTime(2024, 3, 5);

            Assert.Equal("dd-MM-yyyy", dayFirst.ShortDatePattern);
            // The output drops leading zeros even though the pattern holds dd and MM. The
            // shortened form joins day and month with a slash and adds the year after a dash.
            Assert.Equal("5-3-2024", dayFirst.ToString(date));
            Assert.Equal("5/3-2024", dayFirst.ToString(date.ToDate(), DateFormatting.Shortened));
            Assert.Equal(new[] { DatePart.Day, DatePart.Month, DatePart.Year }, dayFirst.Parts.ToArray());

            Assert.Equal("MM-dd-yyyy", monthFirst.ShortDatePattern);
            Assert.Equal("3-5-2024", monthFirst.ToString(date));
            Assert.Equal("3/5-2024", monthFirst.ToString(date, DateFormatting.Shortened));

            // The invariant format is read-only, so a clone is edited instead. A pattern with no
            // year part is rejected by the constructor with FormatException.
            var noYear = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
            noYear.ShortDatePattern = "dd/MM/dd";
            Assert.Throws<FormatException>(() => new DateFormatInfo(noYear));
        }
    }
}
