/*
 * Flags can be combined; for example, Indented | IsoDateTimeFormat equals 3.
 */
using System;

namespace Tallerel.Serialization
{
	[Flags]
	public enum JsonSerializationFormatting
	{
		Default = 0x00,
		Indented = 0x01,
		IsoDateTimeFormat = 0x02,
	}
}
