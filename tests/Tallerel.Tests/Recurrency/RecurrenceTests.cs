/*
 * Checks recurrence patterns in two directions: generating occurrence starts from a pattern, and
 * inferring candidate patterns back from a list of instance starts. One data table, Patterns,
 * feeds both theories. AllPatterns drops its flag column for generation, and InferablePatterns
 * keeps only the rows flagged true, pairing each pattern with its expected starts. Every
 * recurrence is built from a one-hour template at the given first start, and every expected start
 * sits at 09:00. Further facts cover specific dates, weekday selection that wraps round the week,
 * inference across a year change, and the inferrer's candidate order and refusals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreTor.Models.Recurrency;
using SyreTor.Models.Recurrency.Engine;
using Xunit;

namespace Tallerel.Tests.Recurrency
{
    public class RecurrenceTests
    {
        private static Recurrence Create(RecurrencePattern pattern, DateTime firstStart, int count)
        {
            // The template runs from firstStart to 60 minutes later, which is why each generated
            // occurrence must have a Duration of 60. The count argument caps the number of
            // occurrences; 0 is passed where an end date is meant to do the limiting.
            return new Recurrence(new OccurenceTemplate(new DateTimeRange(firstStart, firstStart.AddMinutes(60))), pattern, count);
        }

        private static DateTime[] Starts(RecurrencePattern pattern, DateTime firstStart, int count)
        {
            // Keeps only the starts, for checks where durations do not matter.
            return Create(pattern, firstStart, count).Select(x => x.Start).ToArray();
        }

        private static DateTime[] Days(params string[] days)
        {
            // Every expected start gets 09:00, the same time of day as the first starts the rows
            // use.
            return days.Select(x => DateTime.Parse(x + " 09:00")).ToArray();
        }

        /// <summary>
        /// The table's base first start at 09:00; the rows shift it by whole days.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2024, 1, 1, 9, 0, 0);

        // Each row: the pattern, the first occurrence's start, the starts it makes, and whether the
        // inferrer gives back an equal pattern.
        public static IEnumerable<object[]> Patterns()
        {
            // Selects Monday and Wednesday, for the two-weekly row.
            var mondayAndWednesday = new DaysOfWeekSelection { MondaySelected = true, WednesdaySelected = true };
            // Traced rows: the interval of 3 gives starts three days apart. The weekday row starts
            // on a Friday and then skips the weekend. The two-weekly row starts on a day outside
            // the selection, so it moves to the next selected day and leaves a week out between
            // pairs. The day-31 row lands on each shorter month's last day. The day-15 row starts
            // after the 15th with an interval of 2, so its first occurrence comes a full interval
            // later, not the next month.
            return new List<object[]>
            {
                new object[] { new DailyRecurrencePattern(3), Monday, Days("2024-01-01", "2024-01-04", "2024-01-07", "2024-01-10"), true },
                new object[] { new DailyWeekdayRecurrencePattern(), Monday.AddDays(4), Days("2024-01-05", "2024-01-08", "2024-01-09", "2024-01-10"), true },
                new object[] { new WeeklyRecurrencePattern(2, mondayAndWednesday), Monday.AddDays(1), Days("2024-01-03", "2024-01-15", "2024-01-17", "2024-01-29"), true },
                new object[] { new MonthlyRecurrencePattern(31, 1), Monday.AddDays(30), Days("2024-01-31", "2024-02-29", "2024-03-31", "2024-04-30"), false },
                new object[] { new MonthlyRecurrencePattern(15, 2), Monday.AddDays(19), Days("2024-03-15", "2024-05-15", "2024-07-15", "2024-09-15"), true },
                new object[] { new MonthlyNthRecurrencePattern(IntervalPeriod.Second, new DaySelection(DayOfWeek.Tuesday), 1), Monday, Days("2024-01-09", "2024-02-13", "2024-03-12", "2024-04-09"), true },
                new object[] { new MonthlyNthRecurrencePattern(IntervalPeriod.Last, new DaySelection(DayOfWeek.Friday), 1), Monday, Days("2024-01-26", "2024-02-23", "2024-03-29", "2024-04-26"), true },
                new object[] { new MonthlyNthRecurrencePattern(IntervalPeriod.Last, new DaySelection(DayKind.Weekday), 1), Monday, Days("2024-01-31", "2024-02-29", "2024-03-29", "2024-04-30"), true },
                new object[] { new MonthlyNthRecurrencePattern(IntervalPeriod.First, new DaySelection(DayKind.WeekendDay), 2), Monday, Days("2024-01-06", "2024-03-02", "2024-05-04", "2024-07-06"), false },
                new object[] { new YearlyRecurrencePattern(3, 5, 1), new DateTime(2024, 3, 5, 9, 0, 0), Days("2024-03-05", "2025-03-05", "2026-03-05", "2027-03-05"), true },
                new object[] { new YearlyNthRecurrencePattern(IntervalPeriod.Fourth, new DaySelection(DayOfWeek.Thursday), 11, 1), Monday, Days("2024-11-28", "2025-11-27", "2026-11-26", "2027-11-25"), true },
                new object[] { new YearlyNthRecurrencePattern(IntervalPeriod.Third, new DaySelection(DayKind.Day), 2, 2), Monday, Days("2024-02-03", "2026-02-03", "2028-02-03", "2030-02-03"), false },
            };
        }

        /// <summary>
        /// Take(3) drops the inference flag, because the generation theory's parameters stop at the
        /// expected starts.
        /// </summary>
        public static IEnumerable<object[]> AllPatterns()
        {
            return Patterns().Select(x => x.Take(3).ToArray());
        }

        [Theory]
        [MemberData(nameof(AllPatterns))]
        public void GeneratesOccurrencesUpToACountOrAnEndDate(RecurrencePattern pattern, DateTime firstStart, DateTime[] expected)
        {
            // Passing the expected length as the count requires generation to stop at exactly that
            // many occurrences.
            var occurrences = Create(pattern, firstStart, expected.Length).ToList();
            Assert.Equal(expected, occurrences.Select(x => x.Start).ToArray());
            Assert.All(occurrences, x => Assert.Equal(60, x.Duration));

            // With count 0 only the end date limits generation. The end is 08:00 on the third
            // expected day, an hour before that day's 09:00 start, yet the third occurrence is
            // still expected. So an occurrence on the end date's day must be produced even though
            // it starts after that time.
            var untilThird = pattern.CreateOccurrencesFrom(Create(pattern, firstStart, 0), expected[2].Date.AddHours(8));
            Assert.Equal(expected.Take(3).ToArray(), untilThird.Select(x => x.Start).ToArray());
        }

        [Fact]
        public void SpecificDatesAreSortedOnceAndEndTheEnumeration()
        {
            // The dates are unsorted and one is repeated, but the recurrence must yield them in
            // ascending order and once each. The dates carry no time, so the 09:00 comes from the
            // first start.
            var pattern = new SpecificDatesRecurrencePattern(new[] { new DateTime(2024, 3, 3), new DateTime(2024, 3, 1), new DateTime(2024, 3, 3) });
            var recurrence = Create(pattern, new DateTime(2024, 2, 1, 9, 0, 0), 2);
            Assert.Equal(Days("2024-03-01", "2024-03-03"), recurrence.Select(x => x.Start).ToArray());
            // Even with no end limit, only the two distinct dates exist, so enumeration stops when
            // the list runs out.
            Assert.Equal(2, pattern.CreateOccurrencesFrom(recurrence, DateTime.MaxValue).Count());
            // An empty date list is refused at construction.
            Assert.Throws<ArgumentException>(() => new SpecificDatesRecurrencePattern(new DateTime[0]));
        }

        [Fact]
        public void DaysOfWeekSelectionNextWrapsRoundTheWeek()
        {
            var selection = new DaysOfWeekSelection { MondaySelected = true, FridaySelected = true };
            // Next gives the first selected day after the given one and wraps past Saturday to
            // Sunday. From Friday it reaches the following Monday, and from an unselected Saturday
            // it also reaches Monday.
            Assert.Equal(DayOfWeek.Friday, selection.Next(DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, selection.Next(DayOfWeek.Friday));
            Assert.Equal(DayOfWeek.Monday, selection.Next(DayOfWeek.Saturday));
            var single = new DaysOfWeekSelection();
            single.Select(DayOfWeek.Sunday);
            // With a single selected day, Next of that day returns the same day, a week on, rather
            // than failing.
            Assert.Equal(DayOfWeek.Sunday, single.Next(DayOfWeek.Sunday));
            // A weekly pattern requires at least one selected day and an interval of at least 1.
            Assert.Throws<ArgumentException>(() => new WeeklyRecurrencePattern(1, new DaysOfWeekSelection()));
            Assert.Throws<ArgumentException>(() => new WeeklyRecurrencePattern(0, single));
        }

        // A clamped day number, a single weekday reached through a day kind, and an ordinal of any
        // day are told by the inferrer as other, equivalent patterns.
        public static IEnumerable<object[]> InferablePatterns()
        {
            // x[3] is the flag column; each row passed on keeps only the pattern and its expected
            // starts.
            return Patterns().Where(x => (bool)x[3]).Select(x => new[] { x[0], x[2] });
        }

        [Theory]
        [MemberData(nameof(InferablePatterns))]
        public void InfersThePatternThatMadeTheInstances(RecurrencePattern pattern, DateTime[] expected)
        {
            // The instances carry only start times, so inference works from dates and times alone.
            var instances = expected.Select(x => new RecurrenceInstance(x)).ToList();
            var candidates = RecurrencePattern.InferPattern(instances).ToList();
            // Inference can return several candidates. A row passes if any one of them equals the
            // generating pattern, which relies on pattern Equals comparing by value.
            Assert.Contains(candidates, x => x.Equals(pattern));
        }

        [Fact]
        public void InfersMonthlyPatternsAcrossAYearBoundary()
        {
            // Starting in November with an interval of 3 months puts the later occurrences in the
            // next year, so inference must count months across the year change.
            var november = new DateTime(2024, 11, 1, 9, 0, 0);
            foreach (var pattern in new RecurrencePattern[] { new MonthlyNthRecurrencePattern(IntervalPeriod.Second, new DaySelection(DayOfWeek.Tuesday), 3), new MonthlyRecurrencePattern(15, 3) })
            {
                var instances = Starts(pattern, november, 4).Select(x => new RecurrenceInstance(x)).ToList();
                Assert.Contains(RecurrencePattern.InferPattern(instances), x => x.Equals(pattern));
            }
        }

        [Fact]
        public void InferenceOrderAndRefusals()
        {
            var weeklyOnMondays = Days("2024-01-01", "2024-01-08", "2024-01-15", "2024-01-22").Select(x => new RecurrenceInstance(x)).ToList();
            var candidates = RecurrencePattern.InferPattern(weeklyOnMondays).ToList();
            // Four Mondays a week apart give exactly two candidates: the weekly pattern first,
            // then every 7 days. A caller that takes the first candidate therefore gets the weekly
            // one.
            Assert.Equal(2, candidates.Count);
            Assert.IsType<WeeklyRecurrencePattern>(candidates[0]);
            Assert.True(candidates[1].Equals(new DailyRecurrencePattern(7)));

            // Gaps of 1 and 8 days fit no pattern, so the result is empty.
            var irregular = Days("2024-01-01", "2024-01-02", "2024-01-10").Select(x => new RecurrenceInstance(x)).ToList();
            Assert.Empty(RecurrencePattern.InferPattern(irregular));
            // A single instance is too few to infer from, and the result is empty rather than an
            // exception.
            Assert.Empty(RecurrencePattern.InferPattern(weeklyOnMondays.Take(1).ToList()));
        }
    }
}
