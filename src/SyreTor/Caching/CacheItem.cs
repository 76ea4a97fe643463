namespace SyreTor.Caching
{
  /// <summary>
  /// An item stored in an ICache under its id.
  /// </summary>
  public class CacheItem<T> : ImmutableCacheItem<T>
  {
    public object ItemId { get; }

    public CacheItem(object itemId, T item)
      : base(item)
    {
      this.ItemId = itemId;
    }
  }
}
