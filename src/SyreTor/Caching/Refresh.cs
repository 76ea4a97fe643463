using System;
using System.Threading;
using Tallerel.Threading;

namespace SyreTor.Caching
{
  /// <summary>
  /// Holds a value that is rebuilt lazily: each interval drops the old value, and the factory runs
  /// on the next read.
  /// </summary>
  public class Refresh<T> : IDisposable
  {
    private readonly object _syncRoot = new object();
    private readonly Func<T> _factory;
    private readonly IDisposable _refreshTimer;
    private Lazy<T> _value;

    /// <summary>
    /// Reads under the same lock as RefreshValue, so the Lazy instance cannot be swapped while a
    /// read is in progress.
    /// </summary>
    public T Value
    {
      get
      {
        lock (this._syncRoot)
          return this._value.Value;
      }
    }

    public Refresh(Func<T> factory, TimeSpan interval)
    {
      this._factory = factory;
      this.RefreshValue();
      this._refreshTimer = EasyTimer.SetInterval(() => this.RefreshValue(), interval);
    }

    public void RefreshValue()
    {
      lock (this._syncRoot)
      {
        // If the current value has never been read, it is kept as it is, so an unused value is not
        // replaced.
        if (this._value != null && !this._value.IsValueCreated)
          return;
        // Reads hold the lock, so the factory runs once per refresh; a factory that throws is
        // not cached and runs again on the next read.
        this._value = new Lazy<T>(this._factory, LazyThreadSafetyMode.PublicationOnly);
      }
    }

    public void Dispose()
    {
      this._refreshTimer.Dispose();
    }
  }
}
