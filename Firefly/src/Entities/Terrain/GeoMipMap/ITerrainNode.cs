using Firefly.Collections;

namespace Firefly.Entities.Terrain.GeoMipMap
{
    /// <summary>
    /// Represents a single terrain node inside a geomipmapped entity
    /// </summary>
    public interface ITerrainNode : IQuadTreeNode
    {
        #region Properties

        /// <summary>
        /// Gets or sets the node's stitching version
        /// </summary>       
        int StitchingVersion { get; set; }

        /// <summary>
        /// Gets the vertex index of the node's vertices
        /// </summary>
        int VertexIndex { get; set; }

        /// <summary>
        /// Gets or sets the step of the node
        /// </summary>
        int Step { get; set; }

        /// <summary>
        /// Gets the indices of the node for each step
        /// </summary>
        int[][] Indices { get; }

        /// <summary>
        /// Gets or sets the status of the node
        /// </summary>
        short Status { get; set; }

        /// <summary>
        /// Gets or sets the scale factor of the node
        /// </summary>
        int ScaleFactor { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the indices of the node and its children to the specified destination
        /// </summary>
        /// <param name="vertexIndices">The destination for the individual node's indices</param>
        /// <param name="renderedIndices">The destination for the indices
        /// that will be rendered in this frame</param>
        void CopyIndices(ref int[][] vertexIndices, ref int[] renderedIndices);

        #endregion
    }
}
