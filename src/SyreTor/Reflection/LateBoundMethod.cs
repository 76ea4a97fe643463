using System.Reflection;

namespace SyreTor.Reflection
{
    /// <summary>
    /// Represents a generic method with the same standard signature
    /// for any method.
    /// </summary>
    /// <param name="target">
    /// The instance which is going to be used for executing the specified method.
    /// </param>
    /// <param name="arguments">
    /// Arguments to be passed to the method. The number of elements in this array must be equal to the
    /// number of elements in MethodInfo.GetParameters.
    /// </param>
    /// <returns>
    /// The object returned by the method.
    /// </returns>
    public delegate object LateBoundMethod(object target, object[] arguments);
}
