using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FireFly.Collections;
using Firefly.Components.Terrain;

namespace FireFly.Components.TerrainComponent
{
	/// <summary>
	/// Defines the common properties that all terrain components need.
	/// This is used to support custom terrain component.
	/// </summary>
	public interface ITerrain : Firefly.Collections.IQuadTree, IDrawableEngineComponent, Firefly.Components.Cameras.IHasCamera
	{
		/// <summary>
		/// Gets the heightmap used to create the terrain.
		/// </summary>
		HeightMap HeightMap
		{
			get;
		}

		/// <summary>
		/// Gets the normal map of the terrain.
		/// </summary>
		NormalMap NormalMap
		{
			get;
		}

		/// <summary>
		///	Gets the map of new vertices based on quads with different scales that are adjacent between them.
		/// </summary>
		VertexMap VertexMap
		{
			get;
		}

        /// <summary>
        /// Gets the size of a patch.
        /// </summary>
		int PatchSize
		{
            // PatchSize, XZScale and YScale are read-only, so changing them means building a new
            // terrain.
            get;
        }

        /// <summary>
        /// Gets the XZ-Scale of the terrain.
        /// </summary>
		float XZScale
		{
			get;
		}

		/// <summary>
		/// Gets the Y-Scale of the terrain.
		/// </summary>
		float YScale
		{
			get;
		}

		/// <summary>
		/// Gets or sets the level of detail of the terrain.
		/// </summary>
		float LevelOfDetail
		{
			get;
			// The only writable tuning value here, so level of detail can be changed while the
			// terrain is live.
			set;
		}

		/// <summary>
		/// Gets the terrains shader.
		/// </summary>
		TerrainShader Shader
		{
			get;
		}

		#region Engine Internal
		//The following is used internally by the engine.

		/// <summary>
		/// Gets the dynamic index buffer. (Engine Internal)
		/// </summary>
		DynamicIndexBuffer[] DynamicIndexBuffers
		{
			// An array, one buffer per entry; its length and order are decided by the
			// implementation.
			get;
		}

        /// <summary>
        /// Gets the vertex buffer size.
        /// </summary>
        int VertexBufferSize
        {
            get;
        }

        #endregion Engine Internal

        /// <summary>
        /// Gets the height of the terrain at specified coordinates.
        /// </summary>
        /// <param name="xPos">Specifies the X position.</param>
        /// <param name="zPos">Specifies the Z position.</param>
        float GetHeight(float xPos, float zPos);

        /// <summary>
        /// Gets the height of the terrain at specified coordinates.
        /// Note that this method returns a floating-point height and is much
        /// more accurate than GetHeight(), but can be significantly slower.
        /// </summary>
        float GetHeightEx(float xPos, float zPos);

        /// <summary>
        /// Gets the height of the terrain at the specified ground position using LOD, in the FoV of the camera of this terrain.
        /// Note that this method will only return heights from LOD 0 (the highest level of detail).
        /// </summary>
        /// <param name="xPos">Horizontal position in world coordinate space.</param>
        /// <param name="zPos">Horizontal position in world coordinate space.</param>
        /// <returns>The height of the terrain at the specified position.</returns>
        float GetLODHeight(float xPos, float zPos);

		/// <summary>
		/// Gets the surface normal of the terrain at the specified location.
		/// </summary>
		/// <param name="xPos">X-coordinate on the terrain.</param>
		/// <param name="zPos">Z-coordinate on the terrain.</param>
		/// <returns>Surface normal of the terrain at the specified location.</returns>
		Vector3 GetNormal(float xPos, float zPos);

		/// <summary>
		///	Gets the surface normal of the terrain at the specified location.
		///	Get Normal Smooth Gets the surface normal of the terrain at the
		/// specified location with smoothing.
		/// </summary>
		/// <param name="xPos">X-coordinate on the terrain.</param>
		/// <param name="zPos">Z-coordinate on the terrain.</param>
		/// <returns>Surface normal of the terrain at the specified location.</returns>
		Vector3 GetNormalEx(float xPos, float zPos);
	}
}
