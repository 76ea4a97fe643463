/*
 * Enumerates Office releases, tagging each known one through an attribute with its major version
 * number and, from Office2010 on, 64-bit support.
 */
namespace QuabeLio
{
	public enum OfficeVersion
	{
		/// <summary>
		/// Zero, so a default-initialized value reads as Unknown; it has no metadata attribute, and
		/// no member uses major version 13.
		/// </summary>
		Unknown = 0,
		[OfficeVersionMetadata(MajorVersionNumber = 11)]
		Office2003, // 2003
		[OfficeVersionMetadata(MajorVersionNumber = 12)]
		Office2007, // 2007
		[OfficeVersionMetadata(MajorVersionNumber = 14, Supports64Bit = true)]
		Office2010, // 2010
		[OfficeVersionMetadata(MajorVersionNumber = 15, Supports64Bit = true)]
		Office2013, // 2013
		[OfficeVersionMetadata(MajorVersionNumber = 16, Supports64Bit = true)]
		Office2016 // 2016
	}
}
