namespace SyreTor.Reflection
{
    /// <summary>
    /// Represents a generic get-style accessor, named LateBoundPropertyAccess delegate, to be used for
    /// property-like getter access.
    /// </summary>
    /// <param name="target">
    /// The object to get its value whose property-like represent.
    /// </param>
    /// <returns>
    /// Returns the value of the property that the object represents.
    /// </returns>
    public delegate object LateBoundPropertyAccess(object target);
}
