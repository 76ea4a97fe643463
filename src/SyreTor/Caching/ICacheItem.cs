/*
 * Exposes a cached value of type T through a read-only Item property.
 */
namespace SyreTor.Caching
{
	public interface ICacheItem<T>
	{
		T Item { get; }
	}
}
