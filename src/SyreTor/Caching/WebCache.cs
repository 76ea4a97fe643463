/*
 * Keeps each item type's CacheStorage<T> as one entry in an ASP.NET Cache, under the key prefix
 * plus the type's assembly-qualified name, and creates it on first use. Entries have no expiration
 * and are marked NotRemovable. The removal callback logs any removal whose reason is not an
 * explicit Remove.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web.Caching;
using Tallerel;

namespace SyreTor.Caching
{
  internal class WebCache : AbstractCache
  {
    private readonly Cache _cache;

    private readonly HashSet<Type> _storedTypes = new HashSet<Type>();

    private readonly string _cacheKeyPrefix;

    public WebCache(Cache cache)
      : this(cache, typeof(WebCache).AssemblyQualifiedName + "_")
    {
      this._cache = cache;
    }

    public WebCache(Cache cache, string cacheKeyPrefix)
      : base()
    {
      this._cache = cache;
      this._cacheKeyPrefix = cacheKeyPrefix;
    }

    protected override ICacheStorage<T> GetStorage<T>()
    {
      string key = this._cacheKeyPrefix + typeof(T).AssemblyQualifiedName;
      ICacheStorage<T> cacheStorage = (ICacheStorage<T>)this._cache[key];
      if (cacheStorage == null)
      {
        cacheStorage = new CacheStorage<T>();
        this._cache.Add(key, cacheStorage, null, System.Web.Caching.Cache.NoAbsoluteExpiration,
          System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, this.OnCacheItemRemoved);
        // Only storages created here are recorded; a storage already present under the key is
        // returned but left out of GetStorageTypes.
        this._storedTypes.Add(typeof(T));
      }

      return cacheStorage;
    }

    protected override Type[] GetStorageTypes()
    {
      return _storedTypes.ToArray();
    }

    private void OnCacheItemRemoved(string key, object value, CacheItemRemovedReason reason)
    {
      if (reason != CacheItemRemovedReason.Removed)
      {
        Log.Error((LogEventType)CacheLogEvents.CacheItemRemoved,
          "An item was automatically removed from cache. This should not be allowed and may cause data inconsistency.",
          new { Reason = reason, ItemValue = value.ToString() });
      }
    }
  }
}
