namespace SyreTor.Reflection
{
    /// <summary>
    /// Represents a delegate that is used for activating an object's
    /// instance through its constructor without using reflection.
    /// </summary>
    /// <param name="args">
    /// Arguments to be passed to the constructor. The number of elements in
    /// this array must be equal to the number of elements in ConstructorInfo.GetParameters
    /// </param>
    /// <returns>
    /// An object.
    /// </returns>
    public delegate object ObjectActivator(params object[] args);
}
