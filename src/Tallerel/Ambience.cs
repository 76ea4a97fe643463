using System.Runtime.Remoting.Messaging;

namespace Tallerel
{
  /// <summary>
  /// Gives the context sensitive value of a given register name using CallContext,
  /// falling back to the IoC container.
  /// </summary>
  public class Ambience
  {
    /// <summary>
    /// Returns component.
    /// </summary>
    ///<param name="name">The region name of the component to retrieve.</param>
    /// <typeparam name="T">Component type.</typeparam>
    /// <returns></returns>
    public static T Resolve<T>(string name = null) where T : class
    {
      // The component type name is the default key, so Register and Resolve with no name match by
      // type.
      name = name ?? typeof (T).Name;

      // A value registered in the call context takes priority; only when it is null does the IoC
      // container resolve one.
      var component = (T) CallContext.GetData(name);
      if (component == null)
      {
        component = IoC.Resolve<T>();
      }

      return component;
    }

    /// <summary>
    /// Registers component.
    /// </summary>
    /// <param name="component">Component to register.</param>
    /// <param name="name">The region name to register the component to.</param>
    /// <typeparam name="T">Component type.</typeparam>
    public static void Register<T>(T component, string name = null) where T : class
    {
      name = name ?? typeof (T).Name;
      // CallContext.SetData data is logical-thread local and does not pass to other threads.
      CallContext.SetData(name, component);
    }

    public static void Remove<T>(string name = null) where T : class
    {
      name = name ?? typeof (T).Name;
      // Setting null makes the next Resolve fall back to IoC.
      CallContext.SetData(name, null);
    }
  }
}
