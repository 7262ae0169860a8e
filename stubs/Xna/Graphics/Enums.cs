// Stand-in for XNA 3.1: the enumerations of Microsoft.Xna.Framework.Graphics that the code names.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum BufferUsage { None, WriteOnly }
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum CompareFunction { Less, GreaterEqual }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum DepthFormat { Unknown, Depth24Stencil8 }
    public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }
    public enum MultiSampleType { None }
    public enum PrimitiveType { TriangleList }
    public enum SaveStateMode { None }
    public enum SpriteEffects { None }
    public enum SurfaceFormat { Color, HalfVector4 }
    public enum TextureFilter { Anisotropic }
    public enum TextureUsage { None, AutoGenerateMipMap }
    public enum VertexElementFormat { Vector2, Vector3, Vector4 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Normal, TextureCoordinate }
}
