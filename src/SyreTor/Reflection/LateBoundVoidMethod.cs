using System.Reflection;

namespace SyreTor.Reflection
{
    /// <summary>
    /// Represents a generic void method with the same standard signature
    /// for any void methods.
    /// </summary>
    /// <param name="target">
    /// The instance which is going to be used for executing the specified method.
    /// </param>
    /// <param name="arguments">
    /// Arguments to be passed to method. The number of elements in this array must be equal to the
    /// number of elements in MethodInfo.GetParameters.
    /// </param>
    internal delegate void LateBoundVoidMethod(object target, object[] arguments);
}
