/*
 * Orders quad-tree nodes by their distance from the camera, nearest first, by casting both to
 * ISpatial2DNode and reducing the comparison to -1, 0 or 1.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Firefly.Collections
{
	public class Spatial2DNodeComparer : IComparer<IQuadTreeNode>
	{

		public int Compare (IQuadTreeNode nodeA, IQuadTreeNode nodeB)
		{
			ISpatial2DNode objectA = nodeA as ISpatial2DNode;	
			ISpatial2DNode objectB = nodeB as ISpatial2DNode;
		
			// Order the things closest to the camera first
			int comparison = objectA.DistanceFromCamera.CompareTo(objectB.DistanceFromCamera);		
			
			if (comparison < 0)
				return -1;
			else if (comparison <= 0)
				return 0;

			return 1;
		}
	}
}
