/*
 * Reports whether a value is one of eight integer or floating-point types; byte, sbyte, decimal
 * and null give false.
 */
namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Object.
	/// </summary>
    public static class ObjectExtensions
    {
		public static bool IsNumeric(this object obj)
		{
			if ((obj is int)
				|| (obj is uint)
				|| (obj is short)
				|| (obj is ushort)
				|| (obj is long)
				|| (obj is ulong)
				|| (obj is float)
				|| (obj is double))
				return true;
			else
				return false;
		}
    }
}
