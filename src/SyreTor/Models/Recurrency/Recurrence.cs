using System;
using System.Collections;
using System.Collections.Generic;
using SyreTor.Models.Recurrency.Engine;

namespace SyreTor.Models.Recurrency
{
    /// <summary>
    /// The occurrences that a pattern makes from a template, as many as asked for.
    /// </summary>
    public class Recurrence : IEnumerable<DateTimeRange>
    {
        private readonly RecurrencePattern _pattern;
        private readonly int _numberOfOccurrences;

        public Recurrence(OccurenceTemplate template, RecurrencePattern pattern, int numberOfOccurrences)
        {
            Template = template;
            _pattern = pattern;
            _numberOfOccurrences = numberOfOccurrences;
        }

        public OccurenceTemplate Template { get; }

        /// <summary>
        /// The date of the template's start, at midnight.
        /// </summary>
        public DateTime PatternStartDate
        {
            get { return Template.Start.Date; }
        }

        public IEnumerator<DateTimeRange> GetEnumerator()
        {
            return _pattern.CreateOccurrencesFrom(this, _numberOfOccurrences).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
