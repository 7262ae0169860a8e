using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Vector3.
	/// </summary>
    public static class Vector3Extensions
    {
		/// <summary>
		/// The receiver is not used. Expects exactly three comma-separated parts, as in "1,2,3",
		/// with a dot for decimals whatever the culture.
		/// </summary>
		public static Vector3 Parse(this Vector3 obj, string value)
		{
			string[] values = value.Split(new char[1] { ',' });

			// Any other part count gives Vector3.Zero, while a part that is not a number makes
			// float.Parse throw.
			if ((values != null) && (values.Length == 3))
				return new Vector3(float.Parse(values[0], CultureInfo.InvariantCulture),
					float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));

			return Vector3.Zero;
		}

		/// <summary>
		/// Inverse of the Vector3
		/// </summary>
		public static Vector3 Inverse(this Vector3 obj)
		{
			return new Vector3(-obj.X, -obj.Y, -obj.Z);
		}

		/// <summary>
		/// Unit vector from this point toward destination. If the two points are equal, the
		/// zero-length difference has no defined direction.
		/// </summary>
		public static Vector3 GetDirection(this Vector3 obj, Vector3 destination)
		{
			Vector3 direction = destination - obj;
			direction.Normalize();
			return direction;
		}

		/// <summary>
		/// X is yaw, Y is pitch and Z is roll, all in radians.
		/// </summary>
		public static Matrix ToRotation(this Vector3 obj)
		{
			return Matrix.CreateFromYawPitchRoll(obj.X, obj.Y, obj.Z);
		}
	}
}
