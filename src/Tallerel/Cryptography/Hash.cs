/*
 * Rejects null input, then returns the CRC32 checksum string from Crc32.ComputeChecksumHash.
 */
using System;

namespace Tallerel.Cryptography
{
	public static class Hash
	{
		public static string ComputeCrc32Hash( byte[] bytes )
		{
			if( bytes == null )
			{
				throw new ArgumentNullException( "bytes" );
			}

			return Crc32.ComputeChecksumHash( bytes );
		}
	}
}
