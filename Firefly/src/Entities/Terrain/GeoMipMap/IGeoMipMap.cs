using Firefly.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Terrain.GeoMipMap
{
    /// <summary>
    /// Represents a terrain entity capable of generating squared terrain
    /// at varying levels of detail based on distance from the camera
    /// </summary>
    public interface IGeoMipMap : IEntity, ITerrain, IQuadTree, ISpatial2DNodeCollection
    {
        #region Properties

        /// <summary>
        /// Gets or sets the rendering properties of the terrain
        /// </summary>
        GeoMipMapProperties Properties { get; set; }

        /// <summary>
        /// Gets the shader used to render the terrain vertices
        /// </summary>
        GeoMipMapShader Shader { get; }

        /// <summary>
        /// Gets the direction of the sun
        /// </summary>
        Vector3 SunlightDirection { get; set; }

        /// <summary>
        /// Gets the color of the sunlight
        /// </summary>
        Vector3 SunlightColor { get; set; }

        /// <summary>
        /// Gets the ambient light color
        /// </summary>
        Vector3 AmbientLightColor { get; set; }

        /// <summary>
        /// Gets the patch size of the terrain
        /// </summary>
        int PatchSize { get; }

        /// <summary>
        /// Gets or sets the terrain's level of detail
        /// </summary>
        float LevelOfDetail { get; set; }

        /// <summary>
        /// Gets the dynamic index buffers for the terrain
        /// </summary>
        DynamicIndexBuffer[] DynamicIndexBuffers { get; }

        /// <summary>
        /// Gets the vertex buffer size of the terrain
        /// </summary>
        int VertexBufferSize { get; }

        /// <summary>
        /// Gets the rendered indices for the terrain
        /// </summary>
        int[] RenderedIndices { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the height of the terrain at the specified world position
        /// </summary>
        /// <param name="x">The world position along the X-axis</param>
        /// <param name="z">The world position along the Z-axis</param>
        /// <returns>The world height as a float</returns>
        float GetHeight(float x, float z);

        /// <summary>
        /// Gets the extrapolated height of the terrain at the specified world position
        /// </summary>
        /// <param name="x">The world position along the X-axis</param>
        /// <param name="z">The world position along the Z-axis</param>
        /// <returns>The extrapolated height of the terrain as a float</returns>
        float GetHeightEx(float x, float z);

        /// <summary>
        /// Gets the height of the terrain at a given level of detail
        /// </summary>
        /// <param name="x">The world position along the X-axis</param>
        /// <param name="z">The world position along the Z-axis</param>
        /// <returns>The height of the terrain at a given level of detail, as a float</returns>
        float GetLodHeight(float x, float z);

        /// <summary>
        /// Gets the normal of the terrain at the specified world position
        /// </summary>
        /// <param name="x">The world position along the X-axis</param>
        /// <param name="z">The world position along the Z-axis</param>
        /// <returns>A 3D vector containing the normals along the X, Y and Z axes</returns>
        Vector3 GetNormal(float x, float z);

        /// <summary>
        /// Gets the extrapolated normal of the terrain at the specified world position
        /// </summary>
        /// <param name="x">The world position along the X-axis</param>
        /// <param name="z">The world position along the Z-axis</param>
        /// <returns>A 3D vector containing the normals along the X, Y and Z axes</returns>
        Vector3 GetNormalEx(float x, float z);

        #endregion
    }
}
