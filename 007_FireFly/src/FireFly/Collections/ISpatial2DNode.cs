using Microsoft.Xna.Framework;
using System;

namespace Firefly.Collections
{
    /// <summary>
    /// This interface defines what a node must support to be used with the QuadTrees that hold {ISpatial2DNode}
    /// from the Browsing collection.
    /// </summary>
    public interface ISpatial2DNode : IQuadTreeNode, INode, IDisposable, ISpatial2D
    {
        int Scale { get; }
        /// <summary>
        /// Bounds used to test this node against the camera.
        /// </summary>
        BoundingBox BoundingBox { get; }
        /// <summary>
        /// Written by the caller on each pass, so it holds the last computed distance.
        /// </summary>
        float DistanceFromCamera { get; set; }
        int HorizontalWidth { get; }
        int HorizontalDepth { get; }
    }
}
