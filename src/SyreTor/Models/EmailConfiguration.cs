/*
 * An empty class with no members, data or behaviour.
 */
namespace SyreTor.Models
{
    public class EmailConfiguration
    {
    }
}
