/*
 * Values match the Windows mandatory integrity level RIDs and rise in steps of 0x1000.
 */
namespace Tallerel.Utils
{
	public enum SecurityIntegrityLevel
	{
		Untrusted = 0x0000,
		Low = 0x1000,
		Medium = 0x2000,
		High = 0x3000
	}
}
