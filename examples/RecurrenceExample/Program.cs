/*
 * Builds a one-hour meeting starting 09:30, repeats it every second week on Monday and Wednesday
 * for six occurrences, and prints each one. It then turns the occurrence starts into
 * RecurrenceInstance values, asks RecurrencePattern.InferPattern for the patterns that fit them,
 * and prints each pattern's type name and whether it equals the pattern that made them.
 */
using System;
using System.Linq;
using SyreTor.Models.Recurrency;
using SyreTor.Models.Recurrency.Engine;

namespace RecurrenceExample
{
    /// <summary>
    /// Makes a meeting every second Monday and Wednesday, prints its occurrences, and infers the
    /// pattern back from them.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var firstMeeting = new DateTimeRange(new DateTime(2024, 1, 1, 9, 30, 0), new DateTime(2024, 1, 1, 10, 30, 0));
            var days = new DaysOfWeekSelection { MondaySelected = true, WednesdaySelected = true };
            var recurrence = new Recurrence(new OccurenceTemplate(firstMeeting), new WeeklyRecurrencePattern(2, days), 6);

            foreach (var occurrence in recurrence)
            {
                Console.WriteLine("{0:ddd yyyy-MM-dd HH:mm} - {1:HH:mm}", occurrence.Start, occurrence.End);
            }

            // Enumerating the recurrence again asks the pattern for its occurrences once more.
            var instances = recurrence.Select(x => new RecurrenceInstance(x.Start)).ToList();
            foreach (var pattern in RecurrencePattern.InferPattern(instances))
            {
                Console.WriteLine("Inferred: {0}, the pattern that made them: {1}",
                    pattern.GetType().Name, pattern.Equals(new WeeklyRecurrencePattern(2, days)));
            }
        }
    }
}
