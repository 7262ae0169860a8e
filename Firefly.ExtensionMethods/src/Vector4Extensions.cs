using Microsoft.Xna.Framework;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Vector4.
	/// </summary>
    public static class Vector4Extensions
    {
		/// <summary>
		/// Drops W without dividing by it.
		/// </summary>
		public static Vector3 ToVector3(this Vector4 obj)
		{
			return new Vector3(obj.X, obj.Y, obj.Z);
		}
    }
}
