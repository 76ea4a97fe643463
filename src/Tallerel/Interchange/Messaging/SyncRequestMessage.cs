/*
 * Serializable envelope pairing a principal id with a sync request.
 */
using System;
using QuabeLio.Descriptors;

namespace Tallerel.Interchange.Messaging
{
	[Serializable]
	public class SyncRequestMessage
	{
		public int PrincipalId { get; set; }
		public SyncRequest Request { get; set; }
	}
}
