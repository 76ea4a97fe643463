namespace Tallerel.Cryptography
{
	/// <summary>
	/// The standard CRC-32 checksum, through SharpZipLib.
	/// </summary>
	public static class Crc32
	{
		/// <summary>
		/// The checksum as eight lowercase hex digits.
		/// </summary>
		public static string ComputeChecksumHash(byte[] bytes)
		{
			var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
			crc.Update(bytes);
			return crc.Value.ToString("x8");
		}
	}
}
