// Stand-in for nVentive.Umbrella's Null (no registry serves the library).
namespace nVentive.Umbrella
{
    /// <summary>
    /// A type with no value, for a generic result that carries nothing.
    /// </summary>
    public sealed class Null
    {
        private Null()
        {
        }
    }
}
