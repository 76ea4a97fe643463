/*
 * Read-only view of an appointment's subject, zoned period, visibility, participants, deletion
 * state and optional sequence number, plus a descriptor-based id lookup.
 */
using System;
using QuabeLio.Descriptors;

namespace QuabeLio.Descriptors
{
	public interface IAppointmentData
	{
		string Subject { get; }
		DateTimeRangeWithZone Period { get; }
		bool IsPublic { get; }
		ParticipantDescriptor[] Participants { get; }
		bool IsDeleted { get; }
		int? SequenceNumber { get; }

		AppointmentId GetAppointmentId(AppointmentDescriptor descriptor);
	}
}
