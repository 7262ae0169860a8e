using Firefly.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components.Terrain
{
    /// <summary>
    /// An <see cref="IGeoMipMapTerrain"/> is a type that models the concept of a terrain. Most notably different LODs at any given point
    /// on the terrain and additional functionality automatically takes place so that the terrains LOD is able stitch across different types of
    /// LOD differences between patches.
    /// </summary>
    public interface IGeoMipMapTerrain : IQuadTree, ISpatial2DNodeCollection, IDrawableFireflyComponent, Cameras.IHasCamera
    {
        HeightMap HeightMap { get; }
        NormalMap NormalMap { get; }
        VertexMap VertexMap { get; }

        /// <summary>
        /// Number of vertices along one side of a terrain patch.
        /// </summary>
        int PatchSize { get; }

        int HorizontalScale { get; }
        int VerticalScale { get; }
        /// <summary>
        /// Controls the distance at which patches switch to coarser detail.
        /// </summary>
        float LevelOfDetail { get; set; }

        float GetHeight(float x, float z);
        /// <summary>
        /// The Ex variants return a different form of height and normal lookup from the plain ones.
        /// </summary>
        float GetHeightEx(float x, float z);
        /// <summary>
        /// Height of the surface as rendered at the current level of detail.
        /// </summary>
        float GetLODHeight(float x, float z);

        Vector3 GetNormal(float x, float z);
        Vector3 GetNormalEx(float x, float z);

        TerrainShader Shader { get; }

        /// <summary>
        /// One index buffer for each level of detail, rewritten as patches change.
        /// </summary>
        DynamicIndexBuffer[] DynamicIndexBuffers { get; }
        int VertexBufferSize { get; }
    }
}
