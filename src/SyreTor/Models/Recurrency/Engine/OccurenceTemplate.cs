using System;

namespace SyreTor.Models.Recurrency.Engine
{
    /// <summary>
    /// The first occurrence, whose time of day and duration every occurrence keeps.
    /// </summary>
    public class OccurenceTemplate
    {
        private readonly DateTimeRange _range;

        public OccurenceTemplate(DateTimeRange range)
        {
            _range = range;
        }

        public DateTime Start
        {
            get { return _range.Start; }
        }

        /// <summary>
        /// In minutes.
        /// </summary>
        public int Duration
        {
            get { return _range.Duration; }
        }
    }
}
