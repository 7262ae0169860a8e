/*
 * Swaps a short between big-endian and little-endian byte order by reversing its two bytes.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Int16.
	/// </summary>
    public static class ShortExtensions
    {
        public static short ConvertEndian(this short obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            // For example, 0x0102 becomes 0x0201.
            Array.Reverse(bytes);

            return BitConverter.ToInt16(bytes, 0);
        }
    }
}
