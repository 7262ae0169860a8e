using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Firefly
{
    /// <summary>
    /// Firefly Extension Methods
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Checks if the target object is numeric.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsNumeric(this object obj)
        {
            // Check data type
            if (obj is int || obj is uint ||
                obj is short || obj is ushort ||
                obj is long || obj is ulong ||
                obj is float || obj is double)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Parses a Vector3 from a string
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector3 Parse(this Vector3 obj, string value)
        {
            // Expects "x,y,z"; for example, "0.5,-1,0.25" gives (0.5, -1, 0.25). The receiver's
            // own value is ignored; only the string is used. A null string throws.
            string[] values = value.Split(',');
            // Any other number of parts, such as "1,2" or "1,2,3,4", returns Vector3.Zero instead
            // of throwing.
            if (values != null && values.Length == 3)
            {
                // Each part goes through float.Parse with the current culture. Spaces around a
                // number are accepted, and non-numeric text throws FormatException.
                return new Vector3(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
            }
            else
            {
                return Vector3.Zero;
            }
        }

        /// <summary>
        /// Converts a Vector2 to a Vector3, with the z-value as zero.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Vector3 ToVector3(this Vector2 obj)
        {
            // Z is always 0; X and Y are copied unchanged.
            return new Vector3(obj.X, obj.Y, 0);
        }
    }
}
