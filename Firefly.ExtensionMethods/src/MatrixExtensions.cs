/*
 * Builds a Vector3 from the X, Y and Z parts of the quaternion for a rotation matrix and drops W,
 * so the result is not Euler angles.
 */
using Microsoft.Xna.Framework;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Matrix.
	/// </summary>
    public static class MatrixExtensions
    {
        public static Vector3 ToVector3(this Matrix obj)
        {
            Quaternion q = Quaternion.CreateFromRotationMatrix(obj);
            return new Vector3(q.X, q.Y, q.Z);
        }
    }
}
