/*
 * Declares storage for one item type that takes CacheItem wrappers but returns bare T values,
 * along with a count and an optional modification timestamp.
 */
using System;
using System.Collections.Generic;

namespace SyreTor.Caching
{
	public interface ICacheStorage<T>
	{
		int Count { get; }
		IEnumerable<T> Items();
		T Get(object entityId);
		void Store(CacheItem<T> cacheItem);
		bool Remove(object itemId);
		void Clear();
		DateTime? GetGetModificationTimeStamp();
	}
}
