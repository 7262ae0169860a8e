using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Framework
{
	// The declaration for something I'm calling the VertexPosition. It's a VertexPositionColor
	// struct omitting color, holding only a 3D world space coordinate.
	public struct VertexPosition
	{
		// Position in world space.
		public Vector3 Position;

		/// <summary>
		/// Three 4-byte floats give a 12-byte stride, which must match the single Vector3 element
		/// below.
		/// </summary>
		public static int SizeInBytes = sizeof(float) * 3;
		public static VertexElement[] VertexElements = { new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0) };
	}
}
