/*
 * Turns strings into bytes, either by parsing hex two characters per byte or by encoding
 * big-endian UTF-16 with no byte-order mark, optionally into a fixed-size block.
 */
using System;
using System.Text;
using System.Globalization;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for String.
	/// </summary>
    public static class StringExtensions
    {
		public static byte[] ToHexByteArray(this string obj)
		{
			// An odd length can't form whole byte pairs, so it returns null, the same result as a
			// pair that fails to parse; "0aFF" gives {0x0A, 0xFF}.
			if (obj.Length % 2 != 0)
			{
				return null;
			}

			try
			{
				byte[] bytes = new byte[obj.Length / 2];
				for (int i = 0; i < obj.Length; i +=  2)
				{
					string s = obj.Substring(i, 2);
					bytes[i/2] = byte.Parse(s, NumberStyles.HexNumber);
				}
				return bytes;
			}
			catch (System.FormatException) { return null; }
			catch (System.OverflowException) { return null; }
			catch (System.ArgumentOutOfRangeException) { return null; }
		}

        public static byte[] SerializeBigEndian(this string obj)
        {
            UnicodeEncoding uni = new UnicodeEncoding(true, false);
            return uni.GetBytes(obj);
        }

        public static byte[] SerializeBigEndian(this string obj, int blockLength)
        {
            UnicodeEncoding uni = new UnicodeEncoding(true, false);
            byte[] bytes = uni.GetBytes(obj);
            // Bytes past the encoded text stay zero, so "AB" in a 6-byte block gives 00 41 00 42
            // 00 00; text longer than the block makes Array.Copy throw.
            byte[] block = new byte[blockLength];
            Array.Copy(bytes, block, bytes.Length);

            return block;
        }
    }
}
