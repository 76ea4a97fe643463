/*
 * Second monthly stage after a parameterless positional call: each method fixes the day as a named
 * weekday or as a day kind, then returns IMonthlyIntervalSpecifier to choose the month interval.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IMonthlyDaySelectionSpecifier
    {
        IMonthlyIntervalSpecifier Monday();
        IMonthlyIntervalSpecifier Tuesday();
        IMonthlyIntervalSpecifier Wednesday();
        IMonthlyIntervalSpecifier Thursday();
        IMonthlyIntervalSpecifier Friday();
        IMonthlyIntervalSpecifier Saturday();
        IMonthlyIntervalSpecifier Sunday();

        IMonthlyIntervalSpecifier Weekday();
        IMonthlyIntervalSpecifier Weekendday();
        IMonthlyIntervalSpecifier Day();
    }
}
