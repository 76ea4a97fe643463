/*
 * Declares participant response and free/busy status enumerations, plus an empty descriptor class
 * used for appointment id lookups.
 */
using System;

namespace QuabeLio.Descriptors
{
	[Serializable]
	public enum ParticipantResponseType
	{
		Unknown,
		Organizer,
		Tentative,
		Accept,
		Decline,
		NoResponseReceived
	}

	public enum FreeBusyType
	{
		Free,
		Tentative,
		Busy,
		OOF,
		NoData,
		NotInRange,
		NotLoaded
	}

	public class AppointmentDescriptor
	{
	}
}
