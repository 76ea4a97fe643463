using System;

namespace Tallerel
{
  /// <summary>
  /// Base class whose Dispose runs the release hooks only once.
  /// </summary>
  public class DisposableObject : IDisposable
  {
    public bool IsDisposed { get; private set; }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
      if (IsDisposed)
        return;

      // Unmanaged resources are always released; managed ones only when disposing is true.
      this.ReleaseUnmanagedResources();
      if (disposing)
      {
        this.ReleaseManagedResources();
      }

      // The flag is set only after both hooks return, so if one throws, a later Dispose tries
      // again.
      this.IsDisposed = true;
    }

    /// <summary>
    /// Overrides this method to clean up resources owned by the class that is not 
    /// managed by .net framework (For example, database connections,
    /// winsock sockets, etc).
    /// </summary>
    protected virtual void ReleaseUnmanagedResources()
    {
    }

    /// <summary>
    /// Overrides this method to clean up managed resources when the object is disposed
    /// (for example, managed references).
    /// </summary>
    protected virtual void ReleaseManagedResources()
    {
    }
  }
}
