/*
 * Daily entry stage: OnWeekDays and EveryDay skip the Every(days).Days() step.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IDailyRecurrenceBuilder
    {
        IRecurrenceBoundsSpecifier OnWeekDays();
        IRecurrenceBoundsSpecifier EveryDay();
        IDailyIntervalFinalizer Every(int days);
    }
}
