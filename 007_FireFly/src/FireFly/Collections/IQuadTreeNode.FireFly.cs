using Microsoft.Xna.Framework;

namespace FireFly.Collections
{
    /// <summary>
    /// Specifies a interface for a Quad-Tree Node.
    /// </summary>
    public interface IQuadTreeNode
    {
        /// <summary>
        /// Gets or sets the IQuadTreeNode parent of this node.
        /// </summary>
        IQuadTreeNode Parent
        {
            get;
            // Settable so links can be assigned after construction; the root's parent has no node
            // above it in this tree.
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the left upper node of this.
        /// </summary>
        IQuadTreeNode LeftUpNode
        {
            get;
            // The four child properties are settable, so a node can be given or stripped of
            // children without being rebuilt.
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the right upper node of this.
        /// </summary>
        IQuadTreeNode RightUpNode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the left down node of this.
        /// </summary>
        IQuadTreeNode LeftDownNode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the right down node of this.
        /// </summary>
        IQuadTreeNode RightDownNode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the adjacent north quad of this.
        /// </summary>
        IQuadTreeNode AdjacentNorthQuad
        {
            get;
            // Neighbour links are separate from the child links; they let a quad find the quad at
            // its edge even when that quad sits under another parent or at another depth.
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the adjacent south quad of this.
        /// </summary>
        IQuadTreeNode AdjacentSouthQuad
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the adjacent east quad of this.
        /// </summary>
        IQuadTreeNode AdjacentEastQuad
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IQuadTreeNode of the adjacent west quad of this.
        /// </summary>
        IQuadTreeNode AdjacentWestQuad
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the x position.
        /// </summary>
        int XPosition
        {
            // Read-only, so a node's position is fixed once it is built; to move a quad, replace
            // the node.
            get;
        }

        /// <summary>
        /// Gets the y position.
        /// </summary>
        int YPosition
        {
            get;
        }

        /// <summary>
        /// Gets the node depth.
        /// </summary>
        int NodeDepth
        {
            get;
        }

        /// <summary>
        /// Gets the node scale, defines the power to calculate the width and height of this node.
        /// </summary>
        int NodeScale
        {
            // Used as a power rather than a size: per the summary, width and height are derived
            // from this exponent.
            get;
        }

        /// <summary>
        /// Gets or sets the status of this node (Determine if the node is subdivided, and if this node is drawing).
        /// </summary>
        short Status
        {
            get;
            // A short holding several states at once (subdivided, drawing), so readers must know
            // which values mean what before testing it.
            set;
        }

        /// <summary>
        /// Gets the bounding box of this quad.
        /// </summary>
        BoundingBox BoundingBox
        {
            get;
        }

        float DistanceFromCamera
        {
            get;
            // Writable so it can be refreshed each frame before sorting SortedNodeList by
            // distance.
            set;
        }

        int Width
        {
            get;
        }

        /// <summary>
        /// Width and Height are exposed directly, so callers need not rebuild them from NodeScale.
        /// </summary>
        int Height
        {
            get;
        }
    }
}
