/*
 * Picks every month directly, or a count finished by Months().
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IMonthlyIntervalSpecifier
    {
        IRecurrenceBoundsSpecifier InEveryMonth();
        IMonthlyIntervalFinalizer InEvery(int months);
    }
}
