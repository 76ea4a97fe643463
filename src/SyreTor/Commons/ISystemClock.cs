/*
 * Supplies the current UTC time through an interface instead of a static call.
 */
using System;

namespace SyreTor.Commons
{
	public interface ISystemClock
	{
		DateTimeOffset UtcNow { get; }
	}
}
