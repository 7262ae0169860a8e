/*
 * Reverses the byte order of a double, converting between big-endian and little-endian layouts;
 * applying it twice returns the original value.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Double.
	/// </summary>
    public static class DoubleExtensions
    {
        public static double ConvertEndian(this double obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            Array.Reverse(bytes);

            return BitConverter.ToDouble(bytes, 0);
        }
    }
}
