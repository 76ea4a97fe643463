using System;
using System.Collections.Generic;


namespace SyreTor.Caching
{
  /// <summary>
  /// This class provides simple cache of items - when the cache time period expires,
  /// the cached item is updated using the specified update function.
  /// </summary>
  public abstract class PeriodicUpdatingCache<TKey, TValue> : IDisposable
  {
    /// <summary>
    /// Stored per cache, not per item, and used as the timer interval once each item's first
    /// refresh has run.
    /// </summary>
    private readonly TimeSpan _cacheDuration;

    /// <summary>
    /// Guarded by locking on itself in Get, Update, Remove and Dispose.
    /// </summary>
    private readonly Dictionary<TKey, CacheItem> _cache = new Dictionary<TKey, CacheItem>();

    protected PeriodicUpdatingCache(TimeSpan cacheDuration)
    {
      this._cacheDuration = cacheDuration;
    }

    /// <summary>
    ///   Gets the item with the specified key. If the key not exists
    ///   the item is automatically calculated using the specified initial function.
    /// </summary>
    /// <param name="key"> The key. </param>
    public TValue Get(TKey key)
    {
      return this.Get(key, () => this.CreateInitialValue(key));
    }

    /// <summary>
    ///   Removes the specified key from the cache.
    /// </summary>
    public bool Remove(TKey key)
    {
      lock (this._cache)
      {
        CacheItem c;
        if (!this._cache.TryGetValue(key, out c))
        {
          return false;
        }

        c.Dispose();
        this._cache.Remove(key);
        return true;
      }
    }

    #region Implementation of IDisposable

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing stops every item's timer, but the entries stay in the dictionary.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        lock (this._cache)
        {
          this._cache.Values.ForEach(item => { item.Dispose(); });
        }
      }
    }

    #endregion

    /// <summary>
    /// The initial value is created while the lock is held, so concurrent first requests for one
    /// key call CreateInitialValue only once.
    /// </summary>
    private TValue Get(TKey key, Func<TValue> initialValueCreator)
    {
      lock (this._cache)
      {
        CacheItem c;
        if (!this._cache.TryGetValue(key, out c))
        {
          var initialValue = initialValueCreator();
          // A null initial value is rejected before the item is created, so no timer is started
          // for it.
          if (initialValue == null)
          {
            throw new InvalidOperationException("Initial value must not be null");
          }
          // The abstract Update(TValue) is what gets bound here as the item's updater.
          c = new CacheItem(this.Update, this._cacheDuration) { Item = initialValue };
          this._cache[key] = c;
        }

        return c.Item;
      }
    }

    public void Update(TKey key, TValue value)
    {
      lock (this._cache)
      {
        CacheItem c;
        if (!this._cache.TryGetValue(key, out c))
        {
          c = new CacheItem(Update, _cacheDuration) { Item = value };
          _cache[key] = c;
        }
        else
          c.Item = value;
      }
    }

    /// <summary>
    /// Owns one timer that keeps replacing Item with the updater's result until the item is
    /// disposed.
    /// </summary>
    private class CacheItem : IDisposable
    {
      private readonly Func<TValue, TValue> _updater;

      private readonly System.Timers.Timer _timer;

      private readonly TimeSpan _cacheDuration;

      public TValue Item { get; set; }

      public CacheItem(Func<TValue, TValue> updater, TimeSpan cacheDuration)
      {
        this._updater = updater;
        this._cacheDuration = cacheDuration;
        // An interval of 1 ms makes the first refresh run almost at once after creation; later
        // runs use the cache duration. Each run is started again by the handler, so runs never
        // overlap.
        this._timer = new System.Timers.Timer(1.0) { AutoReset = false };
        this._timer.Elapsed += this.UpdateCachedItem;
        this._timer.Start();
      }

      private void UpdateCachedItem(object sender, System.Timers.ElapsedEventArgs e)
      {
        // The timer is stopped while the updater runs, so a slow update never overlaps the next
        // one; the next period counts from when the update finishes.
        this._timer.Stop();
        // If the updater throws, Start is not reached and the item stops refreshing.
        this.Item = this._updater(this.Item);
        this._timer.Interval = this._cacheDuration.TotalMilliseconds;
        this._timer.Start();
      }

      public void Dispose()
      {
        this._timer.Dispose();
      }
    }

    protected abstract TValue CreateInitialValue(TKey key);

    protected abstract TValue Update(TValue oldValue);
  }
}
