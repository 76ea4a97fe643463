using System;
using System.Security.Cryptography;
using System.Text;

namespace Tallerel.Cryptography
{
	public static class SimpleHash
	{
		/// <summary>
		/// The base64 hash of the text followed by the salt, with the algorithm named by
		/// hashAlgorithm (MD5, SHA1, SHA256, SHA384 or SHA512).
		/// </summary>
		public static string ComputeHash(string plainText, string hashAlgorithm, string salt)
		{
			using (var algorithm = HashAlgorithm.Create(hashAlgorithm))
			{
				if (algorithm == null)
				{
					throw new ArgumentException("Unknown hash algorithm: " + hashAlgorithm, nameof(hashAlgorithm));
				}
				return Convert.ToBase64String(algorithm.ComputeHash(Encoding.UTF8.GetBytes(plainText + salt)));
			}
		}
	}
}
