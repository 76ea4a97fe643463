using System;

namespace Tallerel
{
  /// <summary>
  /// Represents an error while resolving 
  /// an object from IoC container.
  /// </summary>
  [Serializable]
  public class ResolveException : Exception
  {
    /// <summary>
    /// Constructors are internal, so only this assembly raises this exception.
    /// </summary>
    internal ResolveException(string message)
      : base(message)
    {
    }

    internal ResolveException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
