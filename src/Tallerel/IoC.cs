/*
 * Holds one process-wide dependency resolver and forwards each Resolve and ResolveAll call to it.
 * Until Initialize supplies a resolver, or after it is given null, calls go to a private resolver
 * that always throws ResolveException. Each forwarding method lets a ResolveException pass
 * unchanged and wraps any other exception in one that names the requested type, so callers need to
 * catch only ResolveException.
 */
using System;
using System.Collections.Generic;
using Tallerel.InversionOfControl;

namespace Tallerel
{
  /// <summary>
  /// Provides IoC utilities.
  /// </summary>
  public static class IoC
  {
    /// <summary>
    /// Static and shared by all threads; it is set only by Initialize, with no locking.
    /// </summary>
    private static IDependencyResolver _resolver;

    /// <summary>
    /// Gets IoC resolver.
    /// </summary>
    /// <returns>A dependency resolver object.</returns>
    public static IDependencyResolver GetResolver()
    {
      // Returns the stored resolver as is, so this is null before Initialize rather than the
      // failing fallback.
      return _resolver;
    }

    /// <summary>
    /// Initialize the IoC/DI resolver.
    /// </summary>
    /// <param name="resolver">A resolver.</param>
    public static void Initialize(IDependencyResolver resolver)
    {
      _resolver = resolver;
    }

    /// <summary>
    /// Resolves by type.
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <returns></returns>
    public static T Resolve<T>() where T : class
    {
      try
      {
        // The field is read once per call, so a concurrent Initialize affects only later calls.
        return (_resolver ?? NoneDependencyResolver.Instance).Resolve<T>();
      }
      catch (ResolveException)
      {
        // Rethrown as is, so the message and inner exception from the resolver or the fallback are
        // not wrapped a second time.
        throw;
      }
      catch (Exception ex)
      {
        throw new ResolveException(
          string.Format("Cannot resolve the requested type: {0} ",
            typeof (T).AssemblyQualifiedName), ex);
      }
    }

    public static T Resolve<T>(T defaultInstance) where T : class
    {
      try
      {
        // Because Resolve<T>() turns every resolver failure into ResolveException, the default is
        // returned on any failure, including when no resolver is set. A null result from the
        // resolver is returned, not replaced.
        return Resolve<T>();
      }
      catch (ResolveException)
      {
        return defaultInstance;
      }
    }

    /// <summary>
    /// Resolves by type.
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    public static T Resolve<T>(string name) where T : class
    {
      try
      {
        return (_resolver ?? NoneDependencyResolver.Instance).Resolve<T>(name);
      }
      catch (ResolveException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new ResolveException(
          string.Format("Cannot resolve the requested type: {0} with name: {1} ",
            typeof (T).AssemblyQualifiedName, name), ex);
      }
    }

    public static object Resolve(Type targetType)
    {
      try
      {
        return (_resolver ?? NoneDependencyResolver.Instance).Resolve(targetType);
      }
      catch (ResolveException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new ResolveException(
          string.Format("Cannot resolve the requested type: {0} ",
            targetType.AssemblyQualifiedName), ex);
      }
    }

    /// <summary>
    /// Resolves all by type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static IEnumerable<T> ResolveAll<T>() where T : class
    {
      try
      {
        // Only exceptions thrown by this call are wrapped; ones raised while the caller later
        // enumerates the returned sequence are not.
        return (_resolver ?? NoneDependencyResolver.Instance).ResolveAll<T>();
      }
      catch (ResolveException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new ResolveException(
          string.Format("Cannot resolve the requested type: {0} ",
            typeof (T).AssemblyQualifiedName), ex);
      }
    }

    /// <summary>
    /// Resolves type
    /// </summary>
    /// <returns></returns>
    public static System.Collections.IEnumerable ResolveAll(Type targetType)
    {
      try
      {
        return (_resolver ?? NoneDependencyResolver.Instance).ResolveAll(targetType);
      }
      catch (ResolveException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new ResolveException(
          string.Format("Cannot resolve the requested type: {0} ",
            targetType.AssemblyQualifiedName), ex);
      }
    }

    #region Nested type: NoneDependencyResolver

    /// <summary>
    /// A special instance that actually fails any resolve operation.
    /// </summary>
    private sealed class NoneDependencyResolver : IDependencyResolver
    {
      /// <summary>
      /// One shared instance, used whenever _resolver is null; each member is an explicit interface
      /// implementation that throws.
      /// </summary>
      public static readonly NoneDependencyResolver Instance = new NoneDependencyResolver();

      #region IDependencyResolver Members

      T IDependencyResolver.Resolve<T>(string name)
      {
        throw new ResolveException("A dependency resolver hasn't been specified");
      }

      T IDependencyResolver.Resolve<T>()
      {
        throw new ResolveException("A dependency resolver hasn't been specified");
      }

      object IDependencyResolver.Resolve(Type targetType)
      {
        throw new ResolveException("A dependency resolver hasn't been specified");
      }

      IEnumerable<T> IDependencyResolver.ResolveAll<T>()
      {
        throw new ResolveException("A dependency resolver hasn't been specified");
      }

      System.Collections.IEnumerable IDependencyResolver.ResolveAll(Type targetType)
      {
        throw new ResolveException("A dependency resolver hasn't been specified");
      }

      #endregion
    }

    #endregion
  }
}
