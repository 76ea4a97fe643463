/*
 * Yearly entry stage: a day number or a positional day, after which InMonth and then InEvery must
 * follow in that order before the bounds stage.
 */
using System;

namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IYearlyRecurrenceBuilder
    {
        IYearlyMonthSpecifier OnDay(int day);
        IYearlyMonthSpecifier OnThe(IntervalPeriod period, DayOfWeek dayOfWeek);
        IYearlyMonthSpecifier OnThe(IntervalPeriod period, DayKind dayKind);
        IYearlyMonthSpecifier OnThe(IntervalPeriod period, DaySelection daySelection);
    }
}
