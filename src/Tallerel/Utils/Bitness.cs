/*
 * Names a 32-bit or 64-bit architecture; the leading underscores are needed because identifiers
 * cannot start with a digit.
 */
namespace Tallerel.Utils
{
	public enum Bitness
	{
		_32bit,
		_64bit
	}
}
