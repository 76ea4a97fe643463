// Stand-in for nVentive.Umbrella.Threading (no registry serves the library).
using System;
using System.Threading;

namespace nVentive.Umbrella.Threading
{
    /// <summary>
    /// Guards a value with a ReaderWriterLockSlim: many readers or one writer at a time.
    /// </summary>
    public class Synchronizable<T> : ISynchronizable<T>, ISynchronizableLock<T>
    {
        private readonly T _value;
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public Synchronizable(T value)
        {
            _value = value;
        }

        public ISynchronizableLock<T> Lock
        {
            get { return this; }
        }

        public TValue Read<TValue>(int timeout, Func<T, TValue> read)
        {
            Enter(_lock.TryEnterReadLock(timeout));
            try
            {
                return read(_value);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public TValue Write<TValue>(int timeout, Func<T, TValue> write)
        {
            Enter(_lock.TryEnterWriteLock(timeout));
            try
            {
                return write(_value);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public bool Write(int timeout, Func<T, bool> read, Action<T> write)
        {
            Enter(_lock.TryEnterUpgradeableReadLock(timeout));
            try
            {
                if (!read(_value))
                {
                    return false;
                }
                Write(timeout, value =>
                {
                    write(value);
                    return true;
                });
                return true;
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }
        }

        private static void Enter(bool entered)
        {
            if (!entered)
            {
                throw new TimeoutException("The lock could not be taken in time.");
            }
        }
    }
}
