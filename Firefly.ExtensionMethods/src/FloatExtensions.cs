/*
 * Reverses the four bytes of a float, converting between big-endian and little-endian layouts;
 * applying it twice returns the original value.
 */
using System;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Single.
	/// </summary>
    public static class FloatExtensions
    {
        public static float ConvertEndian(this float obj)
        {
            byte[] bytes = BitConverter.GetBytes(obj);
            Array.Reverse(bytes);

            return BitConverter.ToSingle(bytes, 0);
        }
    }
}
