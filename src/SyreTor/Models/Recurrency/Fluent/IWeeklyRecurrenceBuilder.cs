/*
 * Weekly entry stage: one or several DayOfWeek values, then the week interval.
 */
using System;

namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IWeeklyRecurrenceBuilder
    {
        IWeeklyIntervalSpecifier On(DayOfWeek dayOfWeek);
        IWeeklyIntervalSpecifier On(params DayOfWeek[] dayOfWeek);
    }
}
