/*
 * Names the two cache events: an item was added or removed.
 */
namespace SyreTor.Caching
{
	public enum CacheEventType
	{
		Added,
		Removed
	}
}
