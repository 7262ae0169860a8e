using System.Collections.Generic;

namespace FireFly.Collections
{
    /// <summary>
    /// Defines a interface for a Quad-Tree data structure.
    /// </summary>
    public interface IQuadTree
    {
        /// <summary>
        /// Gets the list of all nodes of this QuadTree.
        /// </summary>
        List<IQuadTreeNode> NodeList
        {
            // The tree only exposes this list; callers may read it but cannot replace it, and
            // nothing here says whether it includes the root.
            get;
        }

        /// <summary>
        /// Gets the list of nodes of this QuadTree, this list is used for sorting nodes based on the camera position.
        /// </summary>
        List<IQuadTreeNode> SortedNodeList
        {
            // Separate from NodeList so reordering by camera distance leaves the full node list in
            // its stored order.
            get;
        }

        /// <summary>
        /// Gets the max node depth, based on the number of nodes there are for drawing per frame.
        /// </summary>
        int MaxNodeDepth
        {
            get;
        }

        /// <summary>
        /// Gets the root node of this quad tree.
        /// </summary>
        IQuadTreeNode RootNode
        {
            // Entry point for walking the tree through the four child properties of each node.
            get;
        }
    }
}
