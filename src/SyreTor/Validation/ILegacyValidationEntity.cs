/*
 * An empty interface with no members.
 */
namespace SyreTor.Validation
{
	public interface ILegacyValidationEntity
	{
	}
}
