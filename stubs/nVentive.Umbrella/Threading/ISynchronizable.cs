// Stand-in for nVentive.Umbrella.Threading (no registry serves the library).
using System;

namespace nVentive.Umbrella.Threading
{
    /// <summary>
    /// An object whose value is reached only through its lock.
    /// </summary>
    public interface ISynchronizable<T>
    {
        ISynchronizableLock<T> Lock { get; }
    }

    /// <summary>
    /// A reader-writer lock over a value. A timeout is in milliseconds; -1 waits without limit.
    /// </summary>
    public interface ISynchronizableLock<T>
    {
        TValue Read<TValue>(int timeout, Func<T, TValue> read);

        TValue Write<TValue>(int timeout, Func<T, TValue> write);

        /// <summary>
        /// Runs write when read answers true, with no other writer in between; returns what read
        /// answered.
        /// </summary>
        bool Write(int timeout, Func<T, bool> read, Action<T> write);
    }
}
