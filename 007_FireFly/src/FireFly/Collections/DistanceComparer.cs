/*
 * Orders quad-tree nodes by their DistanceFromCamera, nearest first when used in an ascending
 * sort. Both nodes are read as ISpatial2DNode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Firefly.Collections
{
    public class DistanceComparer : IComparer<IQuadTreeNode>
    {
        public int Compare(IQuadTreeNode nodeA, IQuadTreeNode nodeB)
        {
            // Both arguments are expected to implement ISpatial2DNode, because the result of each
            // cast is dereferenced without a null check.
            ISpatial2DNode currentNodeA = nodeA as ISpatial2DNode;
            ISpatial2DNode currentNodeB = nodeB as ISpatial2DNode;

            // The raw CompareTo result is folded to -1, 0 or 1. For example, distances 3 and 7
            // give -1, so node A sorts ahead of node B.
            int comparisonResult = currentNodeA.DistanceFromCamera.CompareTo(currentNodeB.DistanceFromCamera);

            if (comparisonResult < 0)
            {
                return -1;
            }
            else if (comparisonResult == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
