/*
 * A cache that sends each generic call to the storage the subclass returns for the item type, and
 * raises events after a store, a successful remove or a clear. AllItems, ClearAll and TotalCount
 * are untyped. They loop over the types from GetStorageTypes and call the generic public methods
 * by reflection, so ClearAll raises Invalidated once per type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyreTor.Caching
{
  /// <summary>
  /// An ICache built on one storage per item type, which the subclass keeps.
  /// </summary>
  public abstract class AbstractCache : ICache
  {
    public event EventHandler<CacheEventArgs> ItemAdded;
    public event EventHandler<CacheEventArgs> ItemRemoved;
    public event EventHandler<CacheInvalidationEventArgs> Invalidated;

    protected abstract ICacheStorage<T> GetStorage<T>();

    protected abstract Type[] GetStorageTypes();

    public IEnumerable<T> Items<T>()
    {
      return this.GetStorage<T>().Items();
    }

    public void Store<T>(CacheItem<T> cacheItem)
    {
      this.GetStorage<T>().Store(cacheItem);
      // Raised on every Store, including one that replaces an item already held under the same id.
      this.ItemAdded?.Invoke(this, new CacheEventArgs(CacheEventType.Added, cacheItem.Item));
    }

    public T Get<T>(object entityId)
    {
      return this.GetStorage<T>().Get(entityId);
    }

    public bool Remove<T>(object itemId)
    {
      var storage = this.GetStorage<T>();
      // The item is read before it is removed, so that ItemRemoved can still carry it.
      var item = storage.Get(itemId);
      if (!storage.Remove(itemId))
      {
        return false;
      }
      this.ItemRemoved?.Invoke(this, new CacheEventArgs(CacheEventType.Removed, item));
      return true;
    }

    public void Clear<T>()
    {
      this.GetStorage<T>().Clear();
      this.Invalidated?.Invoke(this, new CacheInvalidationEventArgs(typeof(T)));
    }

    public int Count<T>()
    {
      return this.GetStorage<T>().Count;
    }

    public DateTime? GetModificationTimeStamp<T>()
    {
      return this.GetStorage<T>().GetGetModificationTimeStamp();
    }

    public IEnumerable AllItems()
    {
      return this.GetStorageTypes().SelectMany(type => ((IEnumerable)this.InvokeFor(type, "Items")).Cast<object>()).ToList();
    }

    public void ClearAll()
    {
      foreach (var type in this.GetStorageTypes())
      {
        this.InvokeFor(type, "Clear");
      }
    }

    public int TotalCount()
    {
      return this.GetStorageTypes().Sum(type => (int)this.InvokeFor(type, "Count"));
    }

    /// <summary>
    /// Calls the generic method of this name for an item type known only at run time.
    /// </summary>
    private object InvokeFor(Type itemType, string methodName)
    {
      // GetMethod by name alone works here because each name passed has a single public method on
      // AbstractCache. A second overload with the same name would make it throw
      // AmbiguousMatchException.
      return typeof(AbstractCache).GetMethod(methodName).MakeGenericMethod(itemType).Invoke(this, null);
    }
  }
}
