using Firefly.Collections;

namespace Firefly.Components.Terrain
{
    /// <summary>
    /// Implemented when a type can represent a Geo mipmap. The <see cref="IGeoMipMapNode"/> represents patches on the terrain
    /// and we can support various levels of detail with regards to each patch. For example, we may want to render a "far away"
    /// patch with a lower level of detail vs a patch that exists close to the viewer.
    /// </summary>
    public interface IGeoMipMapNode : ISpatial2DNode
    {
        /// <summary>
        /// Tracks the stitching state so edges can be rebuilt when neighbouring levels of detail
        /// change.
        /// </summary>
        int StitchingVersion { get; set; }
        int VertexIndex { get; set; }
        /// <summary>
        /// Vertex stride for the current level of detail; larger steps use fewer vertices.
        /// </summary>
        int Step { get; set; }
        int[][] Indices { get; }
        short Status { get; set; }

        /// <summary>
        /// Copies this patch's indices into the shared buffers passed by reference.
        /// </summary>
        void CopyIndices(ref int[][] vertexIndices, ref int[] renderedIndices);
    }
}
