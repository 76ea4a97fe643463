/*
 * Defines a cache whose generic members take the item type T, while AllItems, ClearAll and
 * TotalCount are not tied to one type. Three events report additions, removals and invalidation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SyreTor.Caching
{
	public interface ICache
	{
		event EventHandler<CacheEventArgs> ItemAdded;
		event EventHandler<CacheEventArgs> ItemRemoved;
		event EventHandler<CacheInvalidationEventArgs> Invalidated;

		IEnumerable<T> Items<T>();
		void Store<T>(CacheItem<T> cacheItem);
		T Get<T>(object entityId);
		bool Remove<T>(object itemId);
		void Clear<T>();
		int Count<T>();
		DateTime? GetModificationTimeStamp<T>();
		IEnumerable AllItems();
		void ClearAll();
		int TotalCount();
	}
}
