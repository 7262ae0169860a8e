namespace Firefly
{
    /// <summary>
    /// This structure holds position data for a vertex in 3D space
    /// </summary>
    /// <remarks>You will not want to use this vertex structure for very long as it does not
    /// contain any normals or texture data</remarks>
    public struct VertexPosition
    {
        public Microsoft.Xna.Framework.Vector3 Position;
        /// <summary>
        /// Three 4-byte floats give 12 bytes per vertex, which must match the stride used when
        /// binding the vertex buffer.
        /// </summary>
        public static int SizeInBytes = sizeof(float) * 3;
        /// <summary>
        /// A single element at stream 0, offset 0, holding the position as a Vector3 in usage index
        /// 0; there is no normal or texture channel.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.VertexElement[] VertexElements = new Microsoft.Xna.Framework.Graphics.VertexElement[] {
            new Microsoft.Xna.Framework.Graphics.VertexElement(0,0,Microsoft.Xna.Framework.Graphics.VertexElementFormat.Vector3,
					            Microsoft.Xna.Framework.Graphics.VertexElementMethod.Default,Microsoft.Xna.Framework.Graphics.VertexElementUsage.Position,0) };

    }
}
