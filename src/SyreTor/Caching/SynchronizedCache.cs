/*
 * Makes any ICache usable from several threads by wrapping it in a Synchronizable<ICache> and
 * running each member inside its lock. Queries such as Items, Get and the counts run under
 * Lock.Read. Changes such as Store, Remove, Clear and event subscription run under Lock.Write. The
 * same lock is exposed through Lock so callers can group several calls into one locked step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nVentive.Umbrella.Threading;

namespace SyreTor.Caching
{
  public class SynchronizedCache : ICache, ISynchronizable<ICache>
  {
    private readonly ISynchronizable<ICache> _target;

    public event EventHandler<CacheEventArgs> ItemAdded
    {
      // Subscribing changes the inner cache's handler list, so it takes the write lock like any
      // other change.
      add { Lock.Write(cache => cache.ItemAdded += value); }
      remove { Lock.Write(cache => cache.ItemAdded -= value); }
    }

    public event EventHandler<CacheEventArgs> ItemRemoved
    {
      add { Lock.Write(cache => cache.ItemRemoved += value); }
      remove { Lock.Write(cache => cache.ItemRemoved -= value); }
    }

    public event EventHandler<CacheInvalidationEventArgs> Invalidated
    {
      add { Lock.Write(cache => cache.Invalidated += value); }
      remove { Lock.Write(cache => cache.Invalidated -= value); }
    }

    public SynchronizedCache(ICache inner)
    {
      this._target = new Synchronizable<ICache>(inner);
    }

    public IEnumerable<T> Items<T>()
    {
      // Only the call that obtains the sequence runs inside the read lock; the caller enumerates
      // it after Read has returned.
      return Lock.Read(cache => cache.Items<T>());
    }

    public IEnumerable AllItems()
    {
      return Lock.Read(cache => cache.AllItems());
    }

    public void Store<T>(CacheItem<T> cacheItem)
    {
      Lock.Write(cache => cache.Store(cacheItem));
    }

    public bool Remove<T>(object entityId)
    {
      return Lock.Write(cache => cache.Remove<T>(entityId));
    }

    public T Get<T>(object entityId)
    {
      return Lock.Read(cache => cache.Get<T>(entityId));
    }

    public void Clear<T>()
    {
      Lock.Write(cache => cache.Clear<T>());
    }

    public void ClearAll()
    {
      Lock.Write(cache => cache.ClearAll());
    }

    public DateTime? GetModificationTimeStamp<T>()
    {
      return Lock.Read(cache => cache.GetModificationTimeStamp<T>());
    }

    public int Count<T>()
    {
      return Lock.Read(cache => cache.Count<T>());
    }

    public int TotalCount()
    {
      return Lock.Read(cache => cache.TotalCount());
    }

    #region Implementation of ISynchronizable

    public ISynchronizableLock<ICache> Lock
    {
      get { return this._target.Lock; }
    }

    #endregion
  }
}
