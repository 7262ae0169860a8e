/*
 * Swaps a long between big-endian and little-endian byte order by reversing its eight bytes;
 * applying it twice restores the input.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Int64.
	/// </summary>
    public static class LongExtensions
    {
        public static long ConvertEndian(this long obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            Array.Reverse(bytes);

            return BitConverter.ToInt64(bytes, 0);
        }
    }
}
