/*
 * Defines a vertex holding a position, a normal and two four-float texture channels. A matching
 * element array tells the graphics device where each field sits in the vertex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly
{
    public struct VertexMultitextured
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector4 TextureCoordinate;
        public Vector4 TextureWeights;

        /// <summary>
        /// 14 floats of 4 bytes each, giving a 56-byte stride between consecutive vertices.
        /// </summary>
        public static int SizeInBytes = (3 + 3 + 4 + 4) * sizeof(float); //56
        /// <summary>
        /// The byte offsets 0, 12, 24 and 40 must follow the field order above. TextureWeights uses
        /// texture coordinate usage index 1, so a shader reads it as a second texture coordinate.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
            {
            new VertexElement(0,0,VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,0),
            new VertexElement(0,sizeof(float)*3,VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Normal,0),
            new VertexElement(0,sizeof(float)*6,VertexElementFormat.Vector4,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0),
            new VertexElement(0,sizeof(float)*10,VertexElementFormat.Vector4,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,1)
            };
    }
}
