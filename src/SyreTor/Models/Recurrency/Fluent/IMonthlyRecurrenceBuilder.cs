/*
 * Entry stage of monthly recurrences: OnDay takes a day number, while the OnThe and OnTheFirst to
 * OnTheLast forms take a positional day. A positional day can have its day fixed now by DayOfWeek,
 * DayKind or DaySelection, or be left open. Either way the chain reaches
 * IMonthlyIntervalSpecifier.
 */
using System;

namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IMonthlyRecurrenceBuilder
    {
        IMonthlyIntervalSpecifier OnDay(int day);
        IMonthlyDaySelectionSpecifier OnThe(IntervalPeriod period);

        /// <summary>
        /// These parameterless positional forms return IMonthlyDaySelectionSpecifier, so the day
        /// itself is chosen in a later call.
        /// </summary>
        IMonthlyDaySelectionSpecifier OnTheFirst();
        IMonthlyDaySelectionSpecifier OnTheSecond();
        IMonthlyDaySelectionSpecifier OnTheThird();
        IMonthlyDaySelectionSpecifier OnTheFourth();
        IMonthlyDaySelectionSpecifier OnTheLast();

        IMonthlyIntervalSpecifier OnThe(IntervalPeriod period, DayOfWeek dayOfWeek);
        IMonthlyIntervalSpecifier OnThe(IntervalPeriod period, DayKind dayKind);
        IMonthlyIntervalSpecifier OnThe(IntervalPeriod period, DaySelection daySelection);

        IMonthlyIntervalSpecifier OnTheFirst(DayOfWeek dayOfWeek);
        IMonthlyIntervalSpecifier OnTheSecond(DayOfWeek dayOfWeek);
        IMonthlyIntervalSpecifier OnTheThird(DayOfWeek dayOfWeek);
        IMonthlyIntervalSpecifier OnTheFourth(DayOfWeek dayOfWeek);
        IMonthlyIntervalSpecifier OnTheLast(DayOfWeek dayOfWeek);

        IMonthlyIntervalSpecifier OnTheFirst(DayKind dayKind);
        IMonthlyIntervalSpecifier OnTheSecond(DayKind dayKind);
        IMonthlyIntervalSpecifier OnTheThird(DayKind dayKind);
        IMonthlyIntervalSpecifier OnTheFourth(DayKind dayKind);
        IMonthlyIntervalSpecifier OnTheLast(DayKind dayKind);
    }
}
