/*
 * Swaps a uint between big-endian and little-endian byte order by reversing its four bytes.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for UInt32.
	/// </summary>
    public static class UIntExtensions
    {
        public static uint ConvertEndian(this uint obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            // For example, 0x11223344 becomes 0x44332211.
            Array.Reverse(bytes);

            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
