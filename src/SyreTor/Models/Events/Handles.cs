/*
 * Generic handler contract: one Handle method receives a T argument.
 */
namespace SyreTor.Models.Events
{
    public interface Handles<T>
    {
        void Handle(T args);
    }
}
