/*
 * Final step after an Until bound; CreateOccurences yields the Recurrence.
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IOccurenceGenerator2
    {
        Recurrence CreateOccurences();
    }
}
