using System;

using nVentive.Umbrella;
using nVentive.Umbrella.Threading;

namespace SyreTor.Caching
{
  /// <summary>
  /// Adapts action callbacks to the function-based lock API by returning a Null placeholder result.
  /// </summary>
  internal static class SynchronizableExtensions
  {
    public static void Read<T>(this ISynchronizableLock<T> sync, Action<T> read)
    {
      sync.Read<T, Null>(item =>
      {
        read(item);
        return null;
      });
    }

    public static void Write<T>(this ISynchronizableLock<T> sync, Action<T> write)
    {
      sync.Write<T, Null>(item =>
      {
        write(item);
        return null;
      });
    }

    /// <summary>
    /// Invoke write method in write synchronized context.
    /// </summary>
    /// <returns>Result of write function</returns>
    public static TValue Write<T, TValue>(this ISynchronizableLock<T> sync, Func<T, TValue> write)
    {
      // -1 is passed as the timeout, which here stands for waiting without limit.
      return sync.Write(-1, write);
    }

    /// <summary>
    /// Invoke read method in read synchronized context.
    /// </summary>
    /// <returns>Result of read function</returns>
    public static TValue Read<T, TValue>(this ISynchronizableLock<T> sync, Func<T, TValue> read)
    {
      return sync.Read(-1, read);
    }

    /// <summary>
    /// Read the value of the sync and write to the sync if a condition is met.
    /// </summary>
    /// <remarks>
    /// Please ensure that the reader and writer don't use any sync operation to avoid deadlock.
    /// </remarks>
    /// <param name="sync"></param>
    /// <param name="read">The reader</param>
    /// <param name="write">The writer</param>
    public static bool Write<T>(this ISynchronizableLock<T> sync, Func<T, bool> read, Action<T> write)
    {
      // Returns what the underlying lock returns for the read and write pair.
      return sync.Write(-1, read, write);
    }
  }
}
