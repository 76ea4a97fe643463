/*
 * Keeps items of one type in a dictionary keyed by id and stamps a UTC time from SystemTime at
 * each change. A change is a store, a remove that found the id, or any clear, even of an empty
 * storage. The stamp stays null until the first change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallerel;

namespace SyreTor.Caching
{
  /// <summary>
  /// The items of one type by id, with the time of the last change.
  /// </summary>
  public class CacheStorage<T> : ICacheStorage<T>
  {
    private readonly Dictionary<object, T> _items = new Dictionary<object, T>();
    private DateTime? _modificationTimeStamp;

    public int Count
    {
      get { return this._items.Count; }
    }

    public IEnumerable<T> Items()
    {
      // Returns a copy, so callers can enumerate it while the storage changes.
      return this._items.Values.ToList();
    }

    public T Get(object entityId)
    {
      T item;
      // A missing id gives default(T).
      this._items.TryGetValue(entityId, out item);
      return item;
    }

    public void Store(CacheItem<T> cacheItem)
    {
      this._items[cacheItem.ItemId] = cacheItem.Item;
      this._modificationTimeStamp = SystemTime.UtcNow();
    }

    public bool Remove(object itemId)
    {
      if (!this._items.Remove(itemId))
      {
        return false;
      }
      this._modificationTimeStamp = SystemTime.UtcNow();
      return true;
    }

    public void Clear()
    {
      this._items.Clear();
      this._modificationTimeStamp = SystemTime.UtcNow();
    }

    public DateTime? GetGetModificationTimeStamp()
    {
      return this._modificationTimeStamp;
    }
  }
}
