using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
	public static class ExtensionMethods
	{
		public static bool IsNumeric(this object obj)
		{
			if (obj is int || obj is uint || obj is short || obj is ushort || obj is long || obj is ulong || obj is float || obj is double)
				return true;
			
			return false;
		}
		
		public static Vector3 ToVector3(this Vector2 obj)
		{
			return new Vector3(obj.X, obj.Y, 0);	
		}
		
		/// <summary>
		/// The value on which this is called is ignored; the string must hold exactly three
		/// comma-separated numbers, otherwise Vector3.Zero is returned. For example "1,2,3" gives
		/// (1,2,3). The numbers take a dot for decimals whatever the culture, and text that is
		/// no number throws.
		/// </summary>
		public static Vector3 Parse(this Vector3 obj, string value)
		{
			string[] parts = value.Split(new char[]{ ','});
			
			if (parts != null && parts.Length == 3)
				return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
				
			return Vector3.Zero;
		}
		
		public static Vector3 Inverse(this Vector3 obj)
		{
			return new Vector3(-obj.X, -obj.Y, -obj.Z);	
		}
		
		/// <summary>
		/// Returns the unit vector from this point towards the destination; if the two points are
		/// equal the length is zero and the result is not a usable direction.
		/// </summary>
		public static Vector3 GetDirection(this Vector3 obj, Vector3 destination)
		{
			Vector3 direction = destination - obj;
			
			direction.Normalize();
			return direction;
		}
		
		public static Matrix ToRotation(this Vector3 obj)
		{
			// The components are read as X pitch, Y yaw and Z roll.
			return Matrix.CreateFromYawPitchRoll(obj.Y, obj.X, obj.Z);	
		}
		
		public static Vector3 ToVector3(this Vector4 obj)
		{
			return new Vector3(obj.X, obj.Y, obj.Z);	
		}
		
		public static Vector3 ToVector3(this Matrix obj)
		{
			// Returns only the vector part of the rotation quaternion, not Euler angles; W is
			// dropped.
			Quaternion quat = Quaternion.CreateFromRotationMatrix(obj);
			return new Vector3(quat.X, quat.Y, quat.Z);
		}
	}
}
