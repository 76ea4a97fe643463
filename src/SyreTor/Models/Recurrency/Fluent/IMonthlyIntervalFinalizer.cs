/*
 * Closes InEvery(months) with Months(), moving on to the bounds stage.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IMonthlyIntervalFinalizer
    {
        IRecurrenceBoundsSpecifier Months();
    }
}
