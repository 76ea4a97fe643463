/*
 * Marks work as ordinary or as critical to complete.
 */
namespace Tallerel.Threading
{
	public enum SchedulingOption
	{
		Default,
		CompletionCritical
	}
}
