/*
 * Closes InEvery(years) with Years(), moving on to the bounds stage.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IYearlyIntervalFinalizer
    {
        IRecurrenceBoundsSpecifier Years();
    }
}
