/*
 * Base for recurrence patterns, plus inference of patterns from a list of observed instances.
 * Subclasses supply GetFirstOccurrence and GetNextOccurrence. CreateOccurrencesFrom chains these
 * lazily, passing each occurrence's start into the next call, and BuildOccurrenceForStartDate
 * turns a chosen date into a range using the template's time of day and duration. InferPattern
 * builds candidate patterns from the instances and keeps only those whose generated occurrences
 * match the instances one by one, as checked by TestPattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreTor.Models.Recurrency.Engine
{
    public abstract class RecurrencePattern : IEquatable<RecurrencePattern>
    {
        static class RecurrenceInferrer
        {
            #region private

            /// <summary>
            /// Monday to Friday and Saturday plus Sunday selections, used by InferDaySelection to
            /// test whether every instance falls on a weekday or a weekend day.
            /// </summary>
            private static readonly DaysOfWeekSelection WeekDays = new DaysOfWeekSelection
                                {
                                    MondaySelected = true,
                                    TuesdaySelected = true,
                                    WednesdaySelected = true,
                                    ThursdaySelected = true,
                                    FridaySelected = true
                                };

            private static readonly DaysOfWeekSelection WeekEndDays = new DaysOfWeekSelection()
                                {
                                    SaturdaySelected = true,
                                    SundaySelected = true
                                };

            #endregion

            /// <summary>
            /// Candidates are tried in a fixed order, weekly first and yearly-by-day last, and
            /// every candidate that passes TestPattern is yielded, so the same instances can
            /// produce several patterns. Fewer than two instances yield nothing, since intervals
            /// are read from the first two. The sequence is lazy: each candidate is built and
            /// tested only when enumeration reaches it.
            /// </summary>
            public static IEnumerable<RecurrencePattern> InferRecurrencePattern(List<RecurrenceInstance> instances)
            {
                if (instances.Count < 2)
                {
                    yield break;
                }

                RecurrencePattern pattern = InferAsWeeklyRecurrence(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }

                pattern = InferAsDailyRecurrence(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }

                pattern = InferAsDailyRecurrenceOnWeekDays(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }

                pattern = InferAsMonthlyOrdinalRecurrence(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }

                pattern = InferAsMonthlyRecurrence(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }

                pattern = InferAsYearlyOrdinalRecurrence(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }

                pattern = InferAsYearlyRecurrence(instances);
                if (pattern != null)
                {
                    yield return pattern;
                }
            }

            private static RecurrencePattern InferAsDailyRecurrence(List<RecurrenceInstance> instances)
            {
                // The interval is the whole-day distance between the first two starts, truncated
                // by the cast; for example, starts three days and two hours apart give 3.
                var interval = (int)(instances[1].LocalOriginalStart.Subtract(instances[0].LocalOriginalStart).TotalDays);
                var pattern = new DailyRecurrencePattern(interval);

                if (!TestPattern(pattern, instances))
                {
                    return null;
                }

                return pattern;
            }

            private static RecurrencePattern InferAsDailyRecurrenceOnWeekDays(List<RecurrenceInstance> instances)
            {
                // Takes no settings, so it passes only if generating from the first instance
                // matches all of them.
                var pattern = new DailyWeekdayRecurrencePattern();

                if (!TestPattern(pattern, instances))
                {
                    return null;
                }

                return pattern;
            }

            private static RecurrencePattern InferAsMonthlyOrdinalRecurrence(List<RecurrenceInstance> instances)
            {
                // The month interval comes from the first two starts only; TestPattern rejects
                // lists whose later gaps differ.
                var interval = GetMonthInterval(instances);
                var daySelection = InferDaySelection(instances);

                // Selections for which IsDayKind returns true are not tried as ordinal monthly
                // patterns.
                if (daySelection.IsDayKind())
                {
                    return null;
                }

                // Every IntervalPeriod value is tried in enum declaration order, and the first one
                // that matches the instances wins.
                foreach (IntervalPeriod intervalPeriod in Enum.GetValues(typeof(IntervalPeriod)))
                {
                    var pattern = new MonthlyNthRecurrencePattern(intervalPeriod, daySelection, interval);
                    if (TestPattern(pattern, instances))
                    {
                        return pattern;
                    }
                }
                return null;
            }

            private static RecurrencePattern InferAsMonthlyRecurrence(List<RecurrenceInstance> instances)
            {
                var day = instances[0].LocalOriginalStart.Day;
                // Every start must share the first one's day of month, for example all on the
                // 15th, before an interval is computed.
                if (instances.All(x => x.LocalOriginalStart.Day == day))
                {
                    var interval = GetMonthInterval(instances);

                    var pattern = new MonthlyRecurrencePattern(day, interval);
                    if (TestPattern(pattern, instances))
                    {
                        return pattern;
                    }
                }
                return null;
            }

            private static RecurrencePattern InferAsWeeklyRecurrence(List<RecurrenceInstance> instances)
            {
                // Every weekday seen in the instances becomes selected; for example, starts on a
                // Monday, a Wednesday and the next Monday select Monday and Wednesday.
                var daysForRecurrence = new HashSet<DayOfWeek>(instances.Select(x => x.LocalOriginalStart.DayOfWeek));
                var selection = new DaysOfWeekSelection();
                daysForRecurrence.ForEach(x => selection.Select(x));

                RecurrenceInstance firstOccurrence = instances[0];
                // The week interval comes from the first later instance on the first one's
                // weekday: 14 days apart gives 2. If none is found it stays 1. Two instances on
                // the same day give 0, which the WeeklyRecurrencePattern constructor rejects by
                // throwing.
                RecurrenceInstance sameDayNextWeek =
                    instances.Skip(1).FirstOrDefault(x => x.LocalOriginalStart.DayOfWeek == firstOccurrence.LocalOriginalStart.DayOfWeek);
                var weekInterval = 1;
                if (sameDayNextWeek != null)
                {
                    // The cast applies to TotalDays before the division, so whole days are divided
                    // by 7 with integer truncation.
                    weekInterval = (int)sameDayNextWeek.LocalOriginalStart.Subtract(firstOccurrence.LocalOriginalStart).TotalDays / 7;
                }
                var pattern = new WeeklyRecurrencePattern(weekInterval, selection);

                if (!TestPattern(pattern, instances))
                {
                    return null;
                }

                return pattern;
            }

            private static RecurrencePattern InferAsYearlyOrdinalRecurrence(List<RecurrenceInstance> instances)
            {
                var month = instances[0].LocalOriginalStart.Month;
                // Only lists with every start in the first one's month qualify; the year interval
                // is the year difference of the first two starts, for example 2 for starts two
                // years apart.
                if (instances.All(x => x.LocalOriginalStart.Month == month))
                {
                    var interval = instances[1].LocalOriginalStart.Year - instances[0].LocalOriginalStart.Year;
                    var daySelection = InferDaySelection(instances);

                    if (daySelection.IsDayKind())
                    {
                        return null;
                    }

                    foreach (IntervalPeriod intervalPeriod in Enum.GetValues(typeof(IntervalPeriod)))
                    {
                        var pattern = new YearlyNthRecurrencePattern(intervalPeriod, daySelection, month, interval);
                        if (TestPattern(pattern, instances))
                        {
                            return pattern;
                        }
                    }
                }
                return null;
            }

            private static RecurrencePattern InferAsYearlyRecurrence(List<RecurrenceInstance> instances)
            {
                var month = instances[0].LocalOriginalStart.Month;
                var day = instances[0].LocalOriginalStart.Day;

                // Month and day must both match the first start, so only lists on the same
                // calendar date each year reach the test.
                if (instances.All(x => x.LocalOriginalStart.Month == month) &&
                    instances.All(x => x.LocalOriginalStart.Day == day))
                {
                    var interval = instances[1].LocalOriginalStart.Year - instances[0].LocalOriginalStart.Year;
                    var pattern = new YearlyRecurrencePattern(month, day, interval);

                    if (TestPattern(pattern, instances))
                    {
                        return pattern;
                    }
                }
                return null;
            }

            /// <summary>
            /// Months between the first two starts, counting the years: Nov to Feb gives 3.
            /// </summary>
            private static int GetMonthInterval(List<RecurrenceInstance> instances)
            {
                // Math.Abs makes the result the same whichever of the two starts is later.
                return Math.Abs((instances[0].LocalOriginalStart.Year - instances[1].LocalOriginalStart.Year) * 12 + instances[0].LocalOriginalStart.Month - instances[1].LocalOriginalStart.Month);
            }

            private static DaySelection InferDaySelection(List<RecurrenceInstance> instances)
            {
                // Single weekdays are checked first, Monday through Sunday, then all weekdays,
                // then all weekend days. For example, Tuesday and Thursday starts give Weekday,
                // Saturday and Sunday give WeekendDay, and Friday and Sunday fall back to Day.
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Monday))
                {
                    return new DaySelection(DayOfWeek.Monday);
                }
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Tuesday))
                {
                    return new DaySelection(DayOfWeek.Tuesday);
                }
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Wednesday))
                {
                    return new DaySelection(DayOfWeek.Wednesday);
                }
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Thursday))
                {
                    return new DaySelection(DayOfWeek.Thursday);
                }
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Friday))
                {
                    return new DaySelection(DayOfWeek.Friday);
                }
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Saturday))
                {
                    return new DaySelection(DayOfWeek.Saturday);
                }
                if (instances.All(x => x.LocalOriginalStart.DayOfWeek == DayOfWeek.Sunday))
                {
                    return new DaySelection(DayOfWeek.Sunday);
                }
                if (instances.All(x => WeekDays.IsSelected(x.LocalOriginalStart.DayOfWeek)))
                {
                    return new DaySelection(DayKind.Weekday);
                }
                if (instances.All(x => WeekEndDays.IsSelected(x.LocalOriginalStart.DayOfWeek)))
                {
                    return new DaySelection(DayKind.WeekendDay);
                }
                return new DaySelection(DayKind.Day);
            }

            private static bool TestPattern(RecurrencePattern pattern, List<RecurrenceInstance> instances)
            {
                // The test recurrence starts at the first instance with a fixed 30-minute template
                // and is limited to as many occurrences as there are instances.
                DateTime rangeStart = instances.First().LocalOriginalStart;
                TimeSpan duration = TimeSpan.FromMinutes(30);
                var occurenceTemplate = new OccurenceTemplate(new DateTimeRange(rangeStart, rangeStart.Add(duration)));

                var testRecurrence = new Recurrence(occurenceTemplate, pattern, instances.Count);

                List<RecurrenceInstance> testInstances =
                    testRecurrence.Select(x => new RecurrenceInstance(x.Start)).ToList();

                // A different count rejects the pattern before any element-by-element comparison.
                if (testInstances.Count != instances.Count)
                {
                    return false;
                }

                for (int i = 0; i < instances.Count; i++)
                {
                    // Instances are compared in list order, so the input must already be sorted by
                    // start for any pattern to match.
                    if (!testInstances[i].Equals(instances[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public abstract bool Equals(RecurrencePattern other);

        protected internal abstract DateTimeRange GetFirstOccurrence(Recurrence recurrence);

        protected internal abstract DateTimeRange GetNextOccurrence(DateTime previousOccurenceStart, Recurrence recurrence);

        /// <summary>
        /// Yields exactly numberOfOccurences ranges, each computed from the previous one's start.
        /// For stateful patterns, the sequence must be enumerated from the beginning.
        /// </summary>
        public IEnumerable<DateTimeRange> CreateOccurrencesFrom(Recurrence recurrence, int numberOfOccurences)
        {
            DateTimeRange occurence = GetFirstOccurrence(recurrence);

            int numberOfYieldedOccurrences = 0;
            while (numberOfYieldedOccurrences < numberOfOccurences)
            {
                yield return occurence;
                numberOfYieldedOccurrences += 1;

                occurence = GetNextOccurrence(occurence.Start, recurrence);
            }
        }

        public IEnumerable<DateTimeRange> CreateOccurrencesFrom(Recurrence recurrence, DateTime endBy)
        {
            DateTimeRange occurence = GetFirstOccurrence(recurrence);

            // Only dates are compared, so an occurrence on endBy's day is included at any time of
            // day. A null from GetNextOccurrence ends the sequence early.
            while (occurence != null && occurence.Start.Date <= endBy.Date)
            {
                yield return occurence;

                occurence = GetNextOccurrence(occurence.Start, recurrence);
            }
        }

        protected internal DateTimeRange BuildOccurrenceForStartDate(DateTime startDate, OccurenceTemplate template)
        {
            // Only the date of startDate is used: a start date at 09:00 with a template starting
            // at 14:30 and lasting 45 minutes gives 14:30 to 15:15 on that date.
            DateTime start = startDate.Date.Add(template.Start.TimeOfDay);
            return new DateTimeRange(start, start.AddMinutes(template.Duration));
        }

        public static IEnumerable<RecurrencePattern> InferPattern(List<RecurrenceInstance> instances)
        {
            // Nothing is inferred until the caller enumerates the result.
            return RecurrenceInferrer.InferRecurrencePattern(instances);
        }
    }
}
