/*
 * Final fluent step, reached from Create or from specific dates, yielding a Recurrence.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IOccurenceGenerator
    {
        Recurrence Occurences();
    }
}
