/*
 * Swaps an int between big-endian and little-endian byte order by reversing its four bytes.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Int32.
	/// </summary>
    public static class IntExtensions
    {
        public static int ConvertEndian(this int obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            // For example, 0x01020304 becomes 0x04030201.
            Array.Reverse(bytes);

            return BitConverter.ToInt32(bytes, 0);
        }
    }
}
