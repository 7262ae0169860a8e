/*
 * Declares a disposable tree node that extends INode with eight settable links to other quad-tree
 * nodes and a read-only depth.
 */
using System;

namespace Firefly.Collections
{
    public interface IQuadTreeNode : INode, IDisposable
    {
        IQuadTreeNode LeftUpNode { get; set; }
        IQuadTreeNode RightUpNode { get; set; }
        IQuadTreeNode LeftDownNode { get; set; }
        IQuadTreeNode RightDownNode { get; set; }
        IQuadTreeNode UpNode { get; set; }
        IQuadTreeNode DownNode { get; set; }
        IQuadTreeNode LeftNode { get; set; }
        IQuadTreeNode RightNode { get; set; }
        /// <summary>
        /// Depth has no setter here, so only the implementing class can change it.
        /// </summary>
        int Depth { get; }
    }
}
