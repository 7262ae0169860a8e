/*
 * Swaps a ushort between big-endian and little-endian byte order by reversing its two bytes.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for UInt16.
	/// </summary>
    public static class UShortExtensions
    {
        public static ushort ConvertEndian(this ushort obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            // For example, 0xABCD becomes 0xCDAB.
            Array.Reverse(bytes);

            return BitConverter.ToUInt16(bytes, 0);
        }
    }
}
