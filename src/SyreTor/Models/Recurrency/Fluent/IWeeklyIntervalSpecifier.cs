/*
 * Picks every week directly, or a count finished by Weeks().
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IWeeklyIntervalSpecifier
    {
        IRecurrenceBoundsSpecifier InEveryWeek();
        IWeeklyIntervalFinalizer InEvery(int weeks);
    }
}
