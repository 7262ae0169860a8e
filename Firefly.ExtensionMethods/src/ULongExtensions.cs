/*
 * Swaps a ulong between big-endian and little-endian byte order by reversing its eight bytes;
 * applying it twice restores the input.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for UInt64.
	/// </summary>
    public static class ULongExtensions
    {
        public static ulong ConvertEndian(this ulong obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            Array.Reverse(bytes);

            return BitConverter.ToUInt64(bytes, 0);
        }
    }
}
