/*
 * Closes InEvery(weeks) with Weeks(), moving on to the bounds stage.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IWeeklyIntervalFinalizer
    {
        IRecurrenceBoundsSpecifier Weeks();
    }
}
