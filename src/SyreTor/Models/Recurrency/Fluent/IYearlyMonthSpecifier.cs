/*
 * Month stage of yearly recurrences, taking a month number for InMonth.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IYearlyMonthSpecifier
    {
        IYearlyIntervalSpecifier InMonth(int month);
    }
}
