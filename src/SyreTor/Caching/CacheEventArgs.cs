using System;

namespace SyreTor.Caching
{
  /// <summary>
  /// Reports an item that was added to or removed from a cache.
  /// </summary>
  public class CacheEventArgs : EventArgs
  {
    public CacheEventType EventType { get; }

    public object Item { get; }

    public CacheEventArgs(CacheEventType eventType, object item)
    {
      this.EventType = eventType;
      this.Item = item;
    }
  }

  /// <summary>
  /// Reports the item type whose items were all cleared.
  /// </summary>
  public class CacheInvalidationEventArgs : EventArgs
  {
    public Type ItemType { get; }

    public CacheInvalidationEventArgs(Type itemType)
    {
      this.ItemType = itemType;
    }
  }
}
