using System;
using Microsoft.Xna.Framework;

namespace Firefly.Collections
{
    /// <summary>
    /// The level-of-detail choice of a geo-mipmapped terrain, shared by both engine generations'
    /// terrains (this file is compiled into each). Depth d has 2^d x 2^d patches; a split patch is
    /// replaced by its four children. Balance keeps every drawn patch within one level of its
    /// neighbours, and the stitching variant says which edges meet a coarser neighbour.
    /// </summary>
    internal class GeoMipMapLevels
    {
        /// <summary>Whether a node is replaced by its four children this frame.</summary>
        private bool[][,] _split;
        /// <summary>The depth of the node drawn over each cell of the deepest level.</summary>
        private int[,] _drawnDepth;

        public GeoMipMapLevels(int maxDepth)
        {
            MaxDepth = maxDepth;
            _split = new bool[maxDepth + 1][,];
            for (int depth = 0; depth <= maxDepth; depth++)
                _split[depth] = new bool[1 << depth, 1 << depth];
            _drawnDepth = new int[1 << maxDepth, 1 << maxDepth];
        }

        public int MaxDepth { get; private set; }

        /// <summary>
        /// Builds the patches of every depth, indexed [x, z] in patches of that depth, each made by
        /// create(depth, x, z, parent), and links each to its children and its neighbours.
        /// </summary>
        public static T[][,] Build<T>(int maxDepth, Func<int, int, int, T, T> create) where T : class, IQuadTreeNode
        {
            T[][,] nodes = new T[maxDepth + 1][,];
            for (int depth = 0; depth <= maxDepth; depth++)
            {
                int count = 1 << depth;
                nodes[depth] = new T[count, count];
                for (int z = 0; z < count; z++)
                {
                    for (int x = 0; x < count; x++)
                    {
                        T parent = depth == 0 ? null : nodes[depth - 1][x / 2, z / 2];
                        T node = create(depth, x, z, parent);
                        nodes[depth][x, z] = node;

                        if (parent != null)
                        {
                            if (x % 2 == 0 && z % 2 == 0) parent.LeftUpNode = node;
                            if (x % 2 == 1 && z % 2 == 0) parent.RightUpNode = node;
                            if (x % 2 == 0 && z % 2 == 1) parent.LeftDownNode = node;
                            if (x % 2 == 1 && z % 2 == 1) parent.RightDownNode = node;
                        }
                        if (x > 0)
                        {
                            node.LeftNode = nodes[depth][x - 1, z];
                            node.LeftNode.RightNode = node;
                        }
                        if (z > 0)
                        {
                            node.UpNode = nodes[depth][x, z - 1];
                            node.UpNode.DownNode = node;
                        }
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Asks wantsSplit(depth, x, z) of every patch above the deepest level, then splits coarse
        /// patches until no drawn patch meets a neighbour more than one level coarser, so every
        /// seam can be stitched.
        /// </summary>
        public void Choose(Func<int, int, int, bool> wantsSplit)
        {
            for (int depth = 0; depth <= MaxDepth; depth++)
                for (int z = 0; z < 1 << depth; z++)
                    for (int x = 0; x < 1 << depth; x++)
                        _split[depth][x, z] = wantsSplit(depth, x, z) && depth < MaxDepth;

            int cells = 1 << MaxDepth;
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (int z = 0; z < cells; z++)
                {
                    for (int x = 0; x < cells; x++)
                    {
                        int depth = 0;
                        while (depth < MaxDepth && _split[depth][x >> (MaxDepth - depth), z >> (MaxDepth - depth)])
                            depth++;
                        _drawnDepth[x, z] = depth;
                    }
                }
                for (int z = 0; z < cells; z++)
                {
                    for (int x = 0; x < cells; x++)
                    {
                        changed |= SplitCoarse(x, z, x - 1, z) | SplitCoarse(x, z, x + 1, z) | SplitCoarse(x, z, x, z - 1) | SplitCoarse(x, z, x, z + 1);
                    }
                }
            }
        }

        private bool SplitCoarse(int x, int z, int neighbourX, int neighbourZ)
        {
            int cells = 1 << MaxDepth;
            if (neighbourX < 0 || neighbourZ < 0 || neighbourX >= cells || neighbourZ >= cells)
                return false;
            int depth = _drawnDepth[neighbourX, neighbourZ];
            if (depth >= _drawnDepth[x, z] - 1)
                return false;
            _split[depth][neighbourX >> (MaxDepth - depth), neighbourZ >> (MaxDepth - depth)] = true;
            return true;
        }

        /// <summary>
        /// Walks down to the drawn patches and hands each to draw(depth, x, z, stitching), where
        /// stitching follows the nodes' STITCH_ values: none 0, Up 1, Right 2, Down 3, Left 4,
        /// RightUp 5, RightDown 6, LeftDown 7, LeftUp 8.
        /// </summary>
        public void Collect(Action<int, int, int, int> draw)
        {
            Collect(0, 0, 0, draw);
        }

        private void Collect(int depth, int x, int z, Action<int, int, int, int> draw)
        {
            if (_split[depth][x, z])
            {
                for (int i = 0; i < 4; i++)
                    Collect(depth + 1, x * 2 + i % 2, z * 2 + i / 2, draw);
                return;
            }

            int cells = 1 << (MaxDepth - depth), left = x * cells, top = z * cells, last = (1 << MaxDepth) - 1;
            bool up = top > 0 && _drawnDepth[left, top - 1] < depth;
            bool down = top + cells <= last && _drawnDepth[left, top + cells] < depth;
            bool leftSide = left > 0 && _drawnDepth[left - 1, top] < depth;
            bool right = left + cells <= last && _drawnDepth[left + cells, top] < depth;

            int stitching = 0;
            if (up) stitching = leftSide ? 8 : right ? 5 : 1;
            else if (down) stitching = leftSide ? 7 : right ? 6 : 3;
            else if (leftSide) stitching = 4;
            else if (right) stitching = 2;
            draw(depth, x, z, stitching);
        }

        /// <summary>
        /// The height of the mesh drawn this frame at sample coordinates u, v: interpolated on the
        /// step of the patch that covers the point, whose patches have patchSize samples a side.
        /// </summary>
        public float LodHeight(float[,] heights, float u, float v, int patchSize)
        {
            int width = heights.GetLength(0), cells = (1 << MaxDepth) - 1, cellSize = patchSize - 1;
            int depth = _drawnDepth[Math.Min(Nearest(u, width) / cellSize, cells), Math.Min(Nearest(v, heights.GetLength(1)) / cellSize, cells)];
            return Interpolate(heights, u, v, (width - 1) / (1 << depth) / cellSize);
        }

        /// <summary>The index of the sample nearest coordinate u, on a map of the given samples.</summary>
        public static int Nearest(float u, int samples)
        {
            return (int)Math.Round(MathHelper.Clamp(u, 0, samples - 1));
        }

        /// <summary>
        /// Bilinear height at sample coordinates u, v on a grid of the given step; points off the
        /// map take the height of its nearest edge.
        /// </summary>
        public static float Interpolate(float[,] heights, float u, float v, int step)
        {
            int width = heights.GetLength(0), height = heights.GetLength(1);
            u = MathHelper.Clamp(u, 0, width - 1);
            v = MathHelper.Clamp(v, 0, height - 1);
            int x0 = (int)u / step * step, z0 = (int)v / step * step;
            int x1 = Math.Min(x0 + step, width - 1), z1 = Math.Min(z0 + step, height - 1);
            float fx = x1 == x0 ? 0 : (u - x0) / (x1 - x0), fz = z1 == z0 ? 0 : (v - z0) / (z1 - z0);
            float near = heights[x0, z0] + (heights[x1, z0] - heights[x0, z0]) * fx;
            float far = heights[x0, z1] + (heights[x1, z1] - heights[x0, z1]) * fx;
            return near + (far - near) * fz;
        }

        /// <summary>The normals of the four samples nearest u, v, blended by distance.</summary>
        public static Vector3 Interpolate(Vector3[,] normals, float u, float v)
        {
            int width = normals.GetLength(0), height = normals.GetLength(1);
            u = MathHelper.Clamp(u, 0, width - 1);
            v = MathHelper.Clamp(v, 0, height - 1);
            int x0 = (int)u, z0 = (int)v, x1 = Math.Min(x0 + 1, width - 1), z1 = Math.Min(z0 + 1, height - 1);
            float fx = u - x0, fz = v - z0;
            return Vector3.Normalize((normals[x0, z0] * (1 - fx) + normals[x1, z0] * fx) * (1 - fz) + (normals[x0, z1] * (1 - fx) + normals[x1, z1] * fx) * fz);
        }
    }
}
