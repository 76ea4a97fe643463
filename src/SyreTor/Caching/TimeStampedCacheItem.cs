/*
 * Records the UTC creation time of an immutable cache item, taken from SystemTime, for age checks.
 */
using System;
using Tallerel;

namespace SyreTor.Caching
{
  public class TimeStampedCacheItem<T> : ImmutableCacheItem<T>
  {
    public DateTime UtcTimeStamp { get; }

    public TimeStampedCacheItem(T item)
      : base(item)
    {
      this.UtcTimeStamp = SystemTime.UtcNow();
    }

    public bool IsOlderThan(TimeSpan duration)
    {
      if (duration < TimeSpan.Zero)
      {
        throw new ArgumentOutOfRangeException(nameof(duration), "Must be a positive value");
      }

      // The comparison is strict: with a 5-minute duration, an item exactly 5 minutes old is not
      // older.
      return this.UtcTimeStamp.Add(duration) < SystemTime.UtcNow();
    }
  }
}
