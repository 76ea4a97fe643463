/*
 * Tests zone helpers, daylight transition lookups, zone display names and the clock-driven
 * helpers. They use a custom -3 zone with a daylight rule, a fixed +5 zone and one system zone.
 * The clock-driven tests replace the static SystemTime.UtcNow with a fixed instant. Dispose, which
 * xUnit calls after each test, puts the real clock back.
 */
using System;
using System.Threading;
using Tallerel.Utils;
using Xunit;

namespace Tallerel.Tests.Dates
{
    public class TimeZoneTests : IDisposable
    {
        /// <summary>
        /// A -3 hour zone with a one-hour daylight shift from the third Sunday of March to the
        /// third Sunday of October, with both transitions at midnight. The rule applies only within
        /// its own years.
        /// </summary>
        private static readonly TimeZoneInfo WithDaylight = TimeZoneInfo.CreateCustomTimeZone(
            "WithDaylight", TimeSpan.FromHours(-3), "(UTC-03:00) With Daylight", "Standard", "Daylight",
            new[]
            {
                TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), new DateTime(2030, 12, 31), TimeSpan.FromHours(1),
                    TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 0, 0, 0), 3, 3, DayOfWeek.Sunday),
                    TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 0, 0, 0), 10, 3, DayOfWeek.Sunday))
            });

        /// <summary>
        /// This zone has no adjustment rules, so it never observes daylight time.
        /// </summary>
        private static readonly TimeZoneInfo Plus5 = TimeZoneInfo.CreateCustomTimeZone("Plus5", TimeSpan.FromHours(5), "(UTC+05:00) Plus Five", "Plus5");

        public void Dispose()
        {
            // The replaced clock is static, so without this reset it would stay in place for every
            // later test in the same process.
            SystemTime.UtcNow = () => DateTime.UtcNow;
        }

        [Fact]
        public void StartOfDay()
        {
            // The date is taken as given even for UTC input. 23:30 UTC would already be the next
            // day in Plus5, yet the result is midnight of the value's own date.
            Assert.Equal(new DateTime(2024, 3, 5), Plus5.StartOfDay(new DateTime(2024, 3, 5, 17, 30, 0)));
            Assert.Equal(new DateTime(2024, 3, 5), Plus5.StartOfDay(new DateTime(2024, 3, 5, 23, 30, 0, DateTimeKind.Utc)));
            // Daylight time began at midnight on 4 November 2018 in Sao Paulo: that day starts at 01:00.
            var saoPaulo = TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo");
            Assert.Equal(new DateTime(2018, 11, 4, 1, 0, 0), saoPaulo.StartOfDay(new DateTime(2018, 11, 4, 15, 0, 0)));
            // The following day has no transition, so it starts at midnight.
            Assert.Equal(new DateTime(2018, 11, 5), saoPaulo.StartOfDay(new DateTime(2018, 11, 5, 15, 0, 0)));
        }

        [Fact]
        public void DaylightDeltaAndTransition()
        {
            // Inside the rule's years the delta is the rule's one hour; a year beyond the rule
            // gives zero.
            Assert.Equal(TimeSpan.FromHours(1), WithDaylight.GetDaylightDelta(2024));
            Assert.Equal(TimeSpan.Zero, WithDaylight.GetDaylightDelta(2040));
            var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), new DateTime(2030, 12, 31), TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 3, DayOfWeek.Sunday),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 3, DayOfWeek.Sunday));
            // The third Sunday of March falls on day 17 that year, at the rule's 02:00, and the
            // StartDate variant drops the time. A zone with no daylight rule throws
            // InvalidOperationException.
            Assert.Equal(new DateTime(2024, 3, 17, 2, 0, 0), rule.GetDaylightTimeZoneTransition(2024));
            Assert.Equal(new DateTime(2024, 3, 17), rule.GetDaylightTimeZoneTransitionStartDate(2024));
            Assert.Throws<InvalidOperationException>(() => Plus5.GetDaylightTimeZoneTransition(2024));
        }

        [Fact]
        public void TransitionStoredAsEndOfDayRollsOverToTheNextMidnight()
        {
            // A transition stored as 23:59:59.999 stands for the following midnight, so the result
            // moves one day forward and carries no time.
            var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), new DateTime(2030, 12, 31), TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 23, 59, 59, 999), 3, 2, DayOfWeek.Saturday),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 23, 59, 59, 999), 10, 2, DayOfWeek.Saturday));
            // The second Saturday of March 2024 is the 9th.
            Assert.Equal(new DateTime(2024, 3, 10), rule.GetDaylightTimeZoneTransition(2024));
            // The rule covers only its own years, so asking for a year after its end throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => rule.GetDaylightTimeZoneTransition(2031));
        }

        [Fact]
        public void WeekFiveIsTheLastSuchWeekdayOfTheMonth()
        {
            var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), new DateTime(2030, 12, 31), TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 5, DayOfWeek.Sunday),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 5, DayOfWeek.Sunday));
            // Week 5 picks the last Sunday of the month, however many Sundays it has: day 26 in
            // the first year and day 31 in the second.
            Assert.Equal(new DateTime(2023, 3, 26, 2, 0, 0), rule.GetDaylightTimeZoneTransition(2023));
            Assert.Equal(new DateTime(2024, 3, 31, 2, 0, 0), rule.GetDaylightTimeZoneTransition(2024));
        }

        [Fact]
        public void DisplayNames()
        {
            // The simple name strips the leading offset in parentheses from the display name.
            // Given another zone, the offset relative to that zone is prefixed instead: +5 against
            // -3 gives +08:00, and the reverse gives -08:00. Against itself, no prefix is added.
            Assert.Equal("Plus Five", Plus5.SimpleDisplayName());
            Assert.Equal("Plus Five", Plus5.DisplayNameFromZone());
            var minus3 = TimeZoneInfo.CreateCustomTimeZone("Minus3", TimeSpan.FromHours(-3), "Minus3", "Minus3");
            Assert.Equal("(+08:00) Plus Five", Plus5.DisplayNameFromZone(minus3));
            Assert.Equal("(-08:00) Minus3", minus3.DisplayNameFromZone(Plus5));
            Assert.Equal("Plus Five", Plus5.DisplayNameFromZone(Plus5));
        }

        [Fact]
        public void NowTodayAndCurrentDateFollowSystemTime()
        {
            // 20:30 UTC is 01:30 the next day in Plus5, so Now, CurrentDate and Today all land on
            // that next date. Today ends one millisecond before the following midnight.
            SystemTime.UtcNow = () => new DateTime(2024, 3, 5, 20, 30, 0, DateTimeKind.Utc);
            Assert.Equal(new DateTime(2024, 3, 6, 1, 30, 0), Plus5.Now().LocalTime);
            Assert.Equal(new DateTime(2024, 3, 6), Plus5.CurrentDate().LocalTime);
            var today = Plus5.Today();
            Assert.Equal(new DateTime(2024, 3, 6), today.Start.LocalTime);
            Assert.Equal(new DateTime(2024, 3, 6, 23, 59, 59, 999), today.End.LocalTime);
            // DateTimeNow returns the same zone time as a plain DateTime.
            Assert.Equal(new DateTime(2024, 3, 6, 1, 30, 0), SystemTime.DateTimeNow(Plus5));
        }

        [Fact]
        public void MidnightTimerRaisesDayChangedAtTheZonesMidnight()
        {
            // 18:59:59.8 UTC is 23:59:59.8 in Plus5.
            SystemTime.UtcNow = () => new DateTime(2024, 3, 5, 18, 59, 59, 800, DateTimeKind.Utc);
            // The handler sets this off the test thread, and the test reads it only after the wait
            // has succeeded.
            TimeZoneInfo raisedFor = null;
            using (var raised = new ManualResetEventSlim())
            {
                MidnightTimer.TimerIn(Plus5).DayChanged += (sender, args) =>
                {
                    raisedFor = args.TimeZone;
                    raised.Set();
                };
                // The five-second bound keeps the test from hanging if the event never fires,
                // while leaving ample room over the 200 ms left before the zone's midnight.
                Assert.True(raised.Wait(TimeSpan.FromSeconds(5)));
            }
            Assert.Same(Plus5, raisedFor);
        }
    }
}
