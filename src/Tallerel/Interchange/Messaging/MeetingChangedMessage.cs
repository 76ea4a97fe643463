/*
 * Carries meeting change notifications: a message pairs a created, updated or deleted kind with a
 * meeting snapshot holding ids, owner and organizer, UTC start and end, subject, deletion flag and
 * participants.
 */
using System;
using System.Collections.Generic;
using QuabeLio.Descriptors;

namespace Tallerel.Interchange.Messaging
{
	public enum MessageChangeType
	{
		Created,
		Updated,
		Deleted
	}

	[Serializable]
	public class MeetingNotificationMessage
	{
		public MessageChangeType ChangeType
		{
			get;
			set;
		}

		public MeetingMetaData Meeting
		{
			get;
			set;
		}
	}

	public class MeetingMetaData
	{
		public MeetingMetaData()
		{
			// Starts as an empty list so callers can add participants without a null check, though
			// the setter can still replace it with null.
			Participants = new List<ParticipantDescriptor>();
		}

		public int Id { get; set; }
		public string ICalUid { get; set; }
		public string EwsId { get; set; }
		public DateTime? OriginalOccurenceStartUtc { get; set; }

		public bool IsPrivate { get; set; }
		public int OwnerId { get; set; }
		public string OrganizerSmtpAddress { get; set; }

		public DateTime StartUtc { get; set; }
		public DateTime EndUtc { get; set; }
		public string Subject { get; set; }
		public bool IsDeleted { get; set; }

		public List<ParticipantDescriptor> Participants { get; set; }

		/// <summary>
		/// Null strings print as empty, and participants are left out of the summary.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[Id={0}, Subject='{1}', StartUtc={2}, EndUtc={3}, ICalUid={4}, EwsId={5}, OriginalOccurenceStartUtc={6}, IsDeleted={7}]",
				Id, Subject ?? string.Empty, StartUtc.ToString("u"), EndUtc.ToString("u"), ICalUid ?? string.Empty, EwsId ?? string.Empty, OriginalOccurenceStartUtc, IsDeleted);
		}
	}
}
