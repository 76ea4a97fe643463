/*
 * Closes Every(days) with Days(), moving on to the bounds stage.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IDailyIntervalFinalizer
    {
        IRecurrenceBoundsSpecifier Days();
    }
}
