/*
 * Names how far up the call stack to look: this frame, the caller, the caller's caller, or the
 * thread.
 */
namespace Tallerel.Diagnostics
{
	public enum CallstackCrawlMark
	{
		LookForMe,
		LookForMyCaller,
		LookForMyCallersCaller,
        LookForThread
	}
}
