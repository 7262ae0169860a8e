using Microsoft.Xna.Framework;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Vector2.
	/// </summary>
    public static class Vector2Extensions
    {
		/// <summary>
		/// Lifts the vector onto the Z = 0 plane.
		/// </summary>
		public static Vector3 ToVector3(this Vector2 obj)
		{
			return new Vector3(obj.X, obj.Y, 0);
		}
    }
}
