/*
 * Declares recurrence kinds, a day-of-week bit set and sync actions; none of them carry logic.
 */
using System;
using Tallerel.Interchange;

namespace QuabeLio.Descriptors
{
	[Serializable]
	public enum RecurrenceType
	{
		RecursDaily,
		RecursWeekly,
		RecursMonthly,
		RecursMonthNth,
		/// <summary>
		/// Pinning this to 5 leaves 4 unassigned and makes RecursYearNth 6.
		/// </summary>
		RecursYearly = 5,
		RecursYearNth,
	}

	/// <summary>
	/// Each day is its own bit, so days combine with bitwise OR; Monday | Friday is 2 + 32 = 34.
	/// </summary>
	[Flags]
	[Serializable]
	public enum DaysOfWeek
	{
		None = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64
	}

	[Serializable]
	public enum SyncAction
	{
		Delete,
		Update,
		Copy,
		Cancel,
	}
}
