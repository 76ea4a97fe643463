/*
 * Chooses the casing of a resource string: as defined, lower or upper.
 */
namespace Tallerel.Localization
{
	public enum ResourceFormat
	{
		AsDefined,
		Lower,
		Upper
	}
}
