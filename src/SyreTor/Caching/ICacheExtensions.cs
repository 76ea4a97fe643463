/*
 * Lets callers who know an item's type only at run time use the generic ICache members Items<T>,
 * Store<T> and Remove<T>. Each generic method is closed over that type through reflection and then
 * invoked. The closed MethodInfo objects and CacheItem<> types are built once per type and kept in
 * static thread-safe dictionaries that all caches share.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace SyreTor.Caching
{
  public static class ICacheExtensions
  {
    private static readonly ConcurrentDictionary<Type, Type> TypedCacheItemTypes =
      new ConcurrentDictionary<Type, Type>();

    private static readonly ConcurrentDictionary<Type, MethodInfo> TypedItemsMethods =
      new ConcurrentDictionary<Type, MethodInfo>();

    private static readonly ConcurrentDictionary<Type, MethodInfo> TypedStoreMethods =
      new ConcurrentDictionary<Type, MethodInfo>();

    private static readonly ConcurrentDictionary<Type, MethodInfo> TypedRemoveMethods =
      new ConcurrentDictionary<Type, MethodInfo>();

    public static IEnumerable<object> Items(this ICache cache, Type type)
    {
      // GetOrAdd may run the factory more than once when threads race, but each run yields an
      // equal closed method, so whichever result is kept works the same.
      MethodInfo method = TypedItemsMethods.GetOrAdd(type,
        _ => typeof (ICache).GetMethod("Items").MakeGenericMethod(type));

      return ((IEnumerable) method.Invoke(cache, new object[0])).Cast<object>();
    }

    public static void Store(this ICache cache, object itemId, object cacheItem)
    {
      if (itemId == null)
      {
        throw new ArgumentNullException("itemId");
      }

      if (cacheItem == null)
      {
        throw new ArgumentNullException("cacheItem");
      }

      // The runtime type is used, not a declared one: storing a string goes through Store<string>
      // with a CacheItem<string> built from (itemId, cacheItem).
      Type itemType = cacheItem.GetType();

      MethodInfo method = TypedStoreMethods.GetOrAdd(itemType,
        _ => typeof (ICache).GetMethod("Store").MakeGenericMethod(itemType));

      Type cacheItemInitType = TypedCacheItemTypes.GetOrAdd(itemType,
        _ => typeof (CacheItem<>).MakeGenericType(itemType));

      object typedCacheItem = Activator.CreateInstance(cacheItemInitType, itemId, cacheItem);

      method.Invoke(cache, new[] {typedCacheItem});
    }

    public static bool Remove(this ICache cache, Type type, string itemId)
    {
      MethodInfo method = TypedRemoveMethods.GetOrAdd(type,
        _ => typeof (ICache).GetMethod("Remove").MakeGenericMethod(type));

      return (bool) method.Invoke(cache, new object[] {itemId});
    }
  }
}
