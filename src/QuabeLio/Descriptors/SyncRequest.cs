/*
 * An empty class, marked serializable, with no members.
 */
using System;

namespace QuabeLio.Descriptors
{
	[Serializable]
	public class SyncRequest
	{
	}
}
