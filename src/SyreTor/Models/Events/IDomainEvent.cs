/*
 * An empty interface with no members.
 */
namespace SyreTor.Models.Events
{
    public interface IDomainEvent
    {
    }
}
