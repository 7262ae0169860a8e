using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FireFly
{
    //The primitive vertex
    //Public so other classes can access it.
    public struct VertexPosition
    {
        public Vector3 Position;

        /// <summary>
        /// Three floats of four bytes each, 12 bytes per vertex.
        /// </summary>
        public static int SizeInBytes = 3 * 4;
        public static VertexElement[] VertexElements = new VertexElement[]{
        new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0)};
    }
}
