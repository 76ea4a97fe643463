/*
 * An empty class with no members, data or behaviour.
 */
namespace SyreTor
{
    public class BatchUpdate
    {
    }
}
