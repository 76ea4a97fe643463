namespace SyreTor.Caching
{
  /// <summary>
  /// A cache item whose object is set once, at construction.
  /// </summary>
  public class ImmutableCacheItem<T> : ICacheItem<T>
  {
    public T Item { get; }

    public ImmutableCacheItem(T item)
    {
      this.Item = item;
    }
  }
}
