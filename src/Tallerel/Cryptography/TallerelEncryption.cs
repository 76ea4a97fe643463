/*
 * Encrypts and decrypts strings with AES, using a key and IV derived from a password held in the
 * class. Encrypt turns text into UTF-8 bytes, runs them through a CryptoStream, and returns
 * Base64. Decrypt reverses those steps with the same derivation, so it can read any output of
 * Encrypt.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Tallerel.Cryptography
{
	public static class TallerelEncryption
	{
		private const string PasswordHash = "PASSWORD_PLACEHOLDER";


		public static string Encrypt(string input)
		{
			if (input == null) throw new ArgumentNullException("input");
			return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(input)));
		}

		public static string Decrypt(string input)
		{
			if (input == null) throw new ArgumentNullException("input");
			// Convert.FromBase64String throws FormatException when the input is not valid Base64.
			return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(input)));
		}

		private static byte[] Encrypt(byte[] input)
		{

			var pdb = new PasswordDeriveBytes(PasswordHash, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
			var ms = new MemoryStream();
			Aes aes = new AesManaged();
			// The key and the IV come one after the other from the same derivation, 32 then 16
			// bytes with AesManaged's default 256-bit key and 128-bit block. Decrypt must draw
			// them in the same order.
			aes.Key = pdb.GetBytes(aes.KeySize / 8);
			aes.IV = pdb.GetBytes(aes.BlockSize / 8);

			var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(input, 0, input.Length);
			// Closing flushes the final padded block into ms, so ToArray must come after it.
			cs.Close();

			return ms.ToArray();
		}

		private static byte[] Decrypt(byte[] input)
		{

			var pdb = new PasswordDeriveBytes(PasswordHash, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
			var ms = new MemoryStream();
			Aes aes = new AesManaged();
			aes.Key = pdb.GetBytes(aes.KeySize / 8);
			aes.IV = pdb.GetBytes(aes.BlockSize / 8);


			var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(input, 0, input.Length);
			// On close the decryptor handles the last block and removes padding. Mismatched or
			// altered input can raise a CryptographicException here.
			cs.Close();

			return ms.ToArray();
		}
	}
}
