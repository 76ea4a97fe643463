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
		/// Value 4 is skipped, so RecursYearly is 5 and RecursYearNth is 6.
		/// </summary>
		RecursYearly = 5,
		RecursYearNth,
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
