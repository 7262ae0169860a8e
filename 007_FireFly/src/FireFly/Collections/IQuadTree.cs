using System.Collections.Generic;

namespace Firefly.Collections
{
    /// <summary>
    /// Specifies a data structure so we can generically pass around a Qt and interact with it
    /// </summary>
    public interface IQuadTree
    {
        List<IQuadTreeNode> NodeList { get; }
        /// <summary>
        /// The same nodes as NodeList, in an order the implementer defines.
        /// </summary>
        List<IQuadTreeNode> SortedNodeList { get; }
        int MaxNodeDepth { get; }
        IQuadTreeNode Root { get; }
    }
}
