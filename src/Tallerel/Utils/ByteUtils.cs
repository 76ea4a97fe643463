/*
 * Converts between byte arrays and uppercase hex strings, wraps Base64 decoding in a try pattern,
 * and reads or writes 32-bit integers in a chosen byte order. The byte-order methods build on
 * BitConverter, which uses the machine's own byte order, so their names hold on a little-endian
 * machine.
 */
using System;
using System.Text;

namespace Tallerel.Utils
{
    public static class ByteUtils
    {
        public static string ConvertBytesToHex(byte[] bytes)
        {
            return ConvertBytesToHex(bytes, 0);
        }

        public static string ConvertBytesToHex(byte[] bytes, int index)
        {
            return ConvertBytesToHex(bytes, index, bytes.Length - index);
        }

        /// <summary>
        /// Each byte from index for length bytes becomes two uppercase hex digits, so {0x0A, 0xFF}
        /// gives "0AFF". A range past the end of the array throws.
        /// </summary>
        public static string ConvertBytesToHex(byte[] bytes, int index, int length)
        {
            var hexString = new StringBuilder(bytes.Length*2);
            for (var i = index; i < index + length; i++)
            {
                byte b = bytes[i];
                hexString.AppendFormat("{0:X2}", b);
            }
            return hexString.ToString();
        }

        public static byte[] ConvertHexToBytes(string hex)
        {
            if (hex == null)
            {
                throw new ArgumentNullException("hex");
            }
            if (hex.Length%2 != 0)
            {
                throw new FormatException("Length must be a multiple of 2");
            }
            var returnBytes = new byte[hex.Length/2];
            for (var i = 0; i < hex.Length/2; i++)
            {
                // Each pair of characters is parsed as one hex byte, so "0aFF" gives {0x0A, 0xFF}.
                // A pair that is not hex throws FormatException.
                returnBytes[i] = byte.Parse(hex.Substring(i*2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            return returnBytes;
        }

        /// <remarks>
        /// more info: http://stackoverflow.com/questions/441309/why-does-base64-encoding-require-padding-if-its-not-used-to-encode-multiple-of-t
        /// This function will fail if there are no padding characters at the end of the string.
        /// </remarks>
        public static bool TryConvertFromBase64String(string value, out byte[] bytes)
        {
            // Null throws rather than returning false. Only a FormatException from decoding is
            // turned into false, with bytes set to null.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            try
            {
                bytes = Convert.FromBase64String(value);
                return true;
            }
            catch (FormatException)
            {
                bytes = null;
                return false;
            }
        }

        public static byte[] GetBytesLittleEndian(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] GetBytesBigEndian(int value)
        {
            // Reverses the byte order by reading the native bytes as big-endian. On a
            // little-endian machine, 1 gives {01,00,00,00}, which reads as 0x01000000, whose
            // native bytes are {00,00,00,01}.
            return BitConverter.GetBytes(GetBigEndianIntegerFromByteArray(GetBytesLittleEndian(value), 0));
        }

        public static int GetBigEndianIntegerFromByteArray(byte[] data, int startIndex = 0)
        {
            // Reads four bytes with the most significant first, so {0x00,0x00,0x01,0x02} gives
            // 258. In an unchecked context, a first byte of 0x80 or more wraps the sum to a
            // negative int.
            return data[startIndex]*0x1000000 + data[startIndex + 1]*0x10000 + data[startIndex + 2]*0x100 + data[startIndex + 3];
        }

        public static int GetLittleEndianIntegerFromByteArray(byte[] data, int startIndex = 0)
        {
            // Reads the same four bytes with the least significant first, so {0x02,0x01,0x00,0x00}
            // gives 258.
            return data[startIndex + 3]*0x1000000 + data[startIndex + 2]*0x10000 + data[startIndex + 1]*0x100 + data[startIndex];
        }
    }
}
