/*
 * Result codes that are all negative; OK is -200, NotFound -1.
 */
namespace Tallerel.Interchange
{
	public enum OutlookResponseCode
	{
		OK = -200,
		UnknownError = -500,
		NotFound = -1,
		DuplicateMeetingError = -510,
		DeletedOccurrence = -511,
	}
}
