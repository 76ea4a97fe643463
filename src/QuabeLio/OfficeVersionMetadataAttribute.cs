/*
 * An attribute for fields, holding a major version number and a 64-bit flag.
 */
using System;

namespace QuabeLio
{
	[AttributeUsage(AttributeTargets.Field)]
	public class OfficeVersionMetadataAttribute : Attribute
	{
		public int MajorVersionNumber { get; set; }
		public bool Supports64Bit { get; set; }
	}
}
