using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Firefly.Collections;
using Firefly.Components.Cameras;
using Firefly.Components.Terrain;
using Firefly.Compositors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VertexPosition = Firefly.VertexPosition;

namespace FireFly.Components.TerrainComponent
{
    /// <summary>
    /// A height map drawn as a quadtree of GeoMipMap patches. Every patch has PatchSize vertices a
    /// side, so a node nearer the root covers more ground with a coarser step. Each Update picks the
    /// patches to draw from their distance to the camera and LevelOfDetail, keeps neighbours within
    /// one level of each other, stitches the edges that meet a coarser neighbour, culls patches
    /// outside the camera's frustum and copies the indices of the rest, nearest first, into one
    /// dynamic index buffer per vertex buffer.
    /// </summary>
    public class QuadTerrain : ITerrain
    {
        #region Fields

        /// <summary>The nodes of each depth, indexed [x, z] in patches of that depth.</summary>
        private GeoMipMapNode[][,] _nodes;
        /// <summary>Whether a node is replaced by its four children this frame.</summary>
        private bool[][,] _split;
        /// <summary>The depth of the node drawn over each cell of the deepest level.</summary>
        private int[,] _drawnDepth;
        private int[][] _vertexIndices;
        private int[] _renderedIndices;

        #endregion

        #region Constructor

        /// <summary>
        /// The height map needs 2^n + 1 pixels a side; PatchSize and VertexBufferSize also need
        /// 2^m + 1, with VertexBufferSize at least PatchSize.
        /// </summary>
        public QuadTerrain(Game game, ICamera camera, TerrainShader shader, Texture2D heightMap, int patchSize, int vertexBufferSize, float xzScale, float yScale)
        {
            Game = game;
            Camera = camera;
            Shader = shader;
            HeightMap = new HeightMap(heightMap);
            PatchSize = patchSize;
            VertexBufferSize = vertexBufferSize;
            XZScale = xzScale;
            YScale = yScale;
            LevelOfDetail = 3.5f;
            Enabled = true;
            RenderedPrimitivesCompositor = new TextCompositor(game);
            LevelOfDetailCompositor = new TextCompositor(game);
        }

        #endregion

        #region Properties

        public Game Game { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public ICamera Camera { get; set; }
        public TerrainShader Shader { get; private set; }
        public HeightMap HeightMap { get; private set; }
        public NormalMap NormalMap { get; private set; }
        public VertexMap VertexMap { get; private set; }
        public int PatchSize { get; private set; }
        public int VertexBufferSize { get; private set; }
        public float XZScale { get; private set; }
        public float YScale { get; private set; }
        public float LevelOfDetail { get; set; }
        public DynamicIndexBuffer[] DynamicIndexBuffers { get; private set; }
        public bool Enabled { get; set; }
        public int UpdateOrder { get; set; }

        /// <summary>Triangles drawn by the last Update's choice of patches.</summary>
        public int RenderedPrimitives { get; private set; }
        public TextCompositor RenderedPrimitivesCompositor { get; private set; }
        public TextCompositor LevelOfDetailCompositor { get; private set; }

        public List<IQuadTreeNode> NodeList { get; private set; }
        /// <summary>The patches drawn this frame, nearest to the camera first.</summary>
        public List<IQuadTreeNode> SortedNodeList { get; private set; }
        public int MaxNodeDepth { get; private set; }
        public IQuadTreeNode Root { get; private set; }

        public event EventHandler EnabledChanged;
        public event EventHandler UpdateOrderChanged;

        #endregion

        #region Initialization

        /// <summary>
        /// Builds the normal and vertex maps, the tree of patches down to one patch per PatchSize
        /// vertices, and index buffers big enough for every patch of a vertex buffer.
        /// </summary>
        public void Initialize()
        {
            NormalMap = new NormalMap(GraphicsDevice, HeightMap, (int)YScale, (int)XZScale);
            VertexMap = new VertexMap(GraphicsDevice, HeightMap, VertexBufferSize, (int)YScale, (int)XZScale);
            Shader.NormalTexture = NormalMap.NormalTexture;

            MaxNodeDepth = (int)Math.Round(Math.Log((HeightMap.Height - 1) / (PatchSize - 1), 2));
            _nodes = new GeoMipMapNode[MaxNodeDepth + 1][,];
            _split = new bool[MaxNodeDepth + 1][,];
            _drawnDepth = new int[1 << MaxNodeDepth, 1 << MaxNodeDepth];
            NodeList = new List<IQuadTreeNode>();
            SortedNodeList = new List<IQuadTreeNode>();
            int[] capacity = new int[VertexMap.Count + 1];

            for (int depth = 0; depth <= MaxNodeDepth; depth++)
            {
                int count = 1 << depth, size = (HeightMap.Height - 1) / count;
                _nodes[depth] = new GeoMipMapNode[count, count];
                _split[depth] = new bool[count, count];
                for (int z = 0; z < count; z++)
                {
                    for (int x = 0; x < count; x++)
                    {
                        GeoMipMapNode parent = depth == 0 ? null : _nodes[depth - 1][x / 2, z / 2];
                        GeoMipMapNode node = new GeoMipMapNode(HeightMap.Width, HeightMap.Height, ref NormalMap.NormalStore, PatchSize,
                                                               VertexBufferSize, (int)XZScale, depth, new Vector2(x * size, z * size),
                                                               parent, ref VertexMap.Verticies);
                        _nodes[depth][x, z] = node;
                        NodeList.Add(node);
                        capacity[node.VertexIndex] += node.RenderedIndicesCount;

                        if (parent != null)
                        {
                            if (x % 2 == 0 && z % 2 == 0) parent.LeftUpNode = node;
                            if (x % 2 == 1 && z % 2 == 0) parent.RightUpNode = node;
                            if (x % 2 == 0 && z % 2 == 1) parent.LeftDownNode = node;
                            if (x % 2 == 1 && z % 2 == 1) parent.RightDownNode = node;
                        }
                        if (x > 0)
                        {
                            node.LeftNode = _nodes[depth][x - 1, z];
                            node.LeftNode.RightNode = node;
                        }
                        if (z > 0)
                        {
                            node.UpNode = _nodes[depth][x, z - 1];
                            node.UpNode.DownNode = node;
                        }
                    }
                }
            }
            Root = _nodes[0][0, 0];

            _vertexIndices = new int[capacity.Length][];
            _renderedIndices = new int[capacity.Length];
            DynamicIndexBuffers = new DynamicIndexBuffer[capacity.Length];
            for (int i = 0; i < capacity.Length; i++)
            {
                _vertexIndices[i] = new int[Math.Max(capacity[i], 1)];
                DynamicIndexBuffers[i] = new DynamicIndexBuffer(GraphicsDevice, typeof(int), _vertexIndices[i].Length, BufferUsage.WriteOnly);
            }
        }

        #endregion

        #region Update and Draw

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;

            // A node is split while the camera is nearer than LevelOfDetail times its width.
            for (int depth = 0; depth <= MaxNodeDepth; depth++)
            {
                for (int z = 0; z < 1 << depth; z++)
                {
                    for (int x = 0; x < 1 << depth; x++)
                    {
                        GeoMipMapNode node = _nodes[depth][x, z];
                        BoundingBox box = node.BoundingBox;
                        node.DistanceFromCamera = Vector3.Distance(Camera.Position, (box.Min + box.Max) / 2);
                        _split[depth][x, z] = depth < MaxNodeDepth && node.DistanceFromCamera < LevelOfDetail * (node.Scale - 1) * XZScale;
                    }
                }
            }
            Balance();

            SortedNodeList.Clear();
            Array.Clear(_renderedIndices, 0, _renderedIndices.Length);
            Collect(0, 0, 0);
            SortedNodeList.Sort(new DistanceComparer());

            foreach (GeoMipMapNode node in SortedNodeList)
            {
                node.CopyIndices(ref _vertexIndices, ref _renderedIndices);
                _renderedIndices[node.VertexIndex] += node.Indices[node.StitchingVersion].Length;
            }
            RenderedPrimitives = _renderedIndices.Sum() / 3;

            RenderedPrimitivesCompositor.Text = "Rendered Primitives: " + RenderedPrimitives;
            LevelOfDetailCompositor.Text = "Level of Detail: " + LevelOfDetail.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits coarse nodes until no drawn node meets a neighbour more than one level coarser,
        /// so every seam can be stitched.
        /// </summary>
        private void Balance()
        {
            int cells = 1 << MaxNodeDepth;
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (int z = 0; z < cells; z++)
                {
                    for (int x = 0; x < cells; x++)
                    {
                        int depth = 0;
                        while (depth < MaxNodeDepth && _split[depth][x >> (MaxNodeDepth - depth), z >> (MaxNodeDepth - depth)])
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
            int cells = 1 << MaxNodeDepth;
            if (neighbourX < 0 || neighbourZ < 0 || neighbourX >= cells || neighbourZ >= cells)
                return false;
            int depth = _drawnDepth[neighbourX, neighbourZ];
            if (depth >= _drawnDepth[x, z] - 1)
                return false;
            _split[depth][neighbourX >> (MaxNodeDepth - depth), neighbourZ >> (MaxNodeDepth - depth)] = true;
            return true;
        }

        /// <summary>
        /// Walks down to the drawn nodes, keeps those inside the camera's frustum and chooses the
        /// index variant that stitches them to their coarser neighbours.
        /// </summary>
        private void Collect(int depth, int x, int z)
        {
            if (_split[depth][x, z])
            {
                for (int i = 0; i < 4; i++)
                    Collect(depth + 1, x * 2 + i % 2, z * 2 + i / 2);
                return;
            }

            GeoMipMapNode node = _nodes[depth][x, z];
            if (Camera.BoundingFrustum != null && !Camera.BoundingFrustum.Intersects(node.BoundingBox))
                return;

            int cells = 1 << (MaxNodeDepth - depth), left = x * cells, top = z * cells, last = (1 << MaxNodeDepth) - 1;
            bool up = top > 0 && _drawnDepth[left, top - 1] < depth;
            bool down = top + cells <= last && _drawnDepth[left, top + cells] < depth;
            bool leftSide = left > 0 && _drawnDepth[left - 1, top] < depth;
            bool right = left + cells <= last && _drawnDepth[left + cells, top] < depth;

            QuadPosition stitch = QuadPosition.None;
            if (up) stitch = leftSide ? QuadPosition.LeftUp : right ? QuadPosition.RightUp : QuadPosition.Up;
            else if (down) stitch = leftSide ? QuadPosition.LeftDown : right ? QuadPosition.RightDown : QuadPosition.Down;
            else if (leftSide) stitch = QuadPosition.Left;
            else if (right) stitch = QuadPosition.Right;
            node.StitchingVersion = (int)stitch;

            SortedNodeList.Add(node);
        }

        public void Draw(GameTime gameTime)
        {
            Shader.ViewMatrix = Camera.ViewMatrix;
            Shader.ProjectionMatrix = Camera.ProjectionMatrix;
            Shader.WorldViewMatrix = Camera.WorldViewMatrix;

            for (int i = 0; i < _renderedIndices.Length; i++)
            {
                if (_renderedIndices[i] > 0)
                    DynamicIndexBuffers[i].SetData(_vertexIndices[i]);
            }

            Effect effect = Shader.Effect;
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                for (int i = 0; i < _renderedIndices.Length; i++)
                {
                    if (_renderedIndices[i] == 0)
                        continue;
                    GraphicsDevice.Vertices[0].SetSource(VertexMap.VertexBuffers[i], 0, VertexPosition.SizeInBytes);
                    GraphicsDevice.Indices = DynamicIndexBuffers[i];
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VertexMap.Verticies[i].Length, 0, _renderedIndices[i] / 3);
                }
                pass.End();
            }
            effect.End();
        }

        #endregion

        #region Heights and Normals

        /// <summary>
        /// The height map interpolated between its four nearest samples, in world units; points off
        /// the map take the height of its nearest edge.
        /// </summary>
        public float GetHeight(float xPos, float zPos)
        {
            return Interpolate(xPos / XZScale, zPos / XZScale, 1);
        }

        /// <summary>The height of the nearest sample, not interpolated.</summary>
        public float GetHeightEx(float xPos, float zPos)
        {
            return HeightMap.HeightStore[Sample(xPos, HeightMap.Width), Sample(zPos, HeightMap.Height)] * YScale;
        }

        /// <summary>The height of the mesh drawn this frame: interpolated on the covering patch's step.</summary>
        public float GetLODHeight(float xPos, float zPos)
        {
            int cells = (1 << MaxNodeDepth) - 1, cellSize = PatchSize - 1;
            int depth = _drawnDepth[Math.Min(Sample(xPos, HeightMap.Width) / cellSize, cells), Math.Min(Sample(zPos, HeightMap.Height) / cellSize, cells)];
            return Interpolate(xPos / XZScale, zPos / XZScale, (HeightMap.Width - 1) / (1 << depth) / cellSize);
        }

        /// <summary>The normal of the nearest sample.</summary>
        public Vector3 GetNormal(float xPos, float zPos)
        {
            return NormalMap.NormalStore[Sample(xPos, HeightMap.Width), Sample(zPos, HeightMap.Height)];
        }

        /// <summary>The normals of the four nearest samples, blended by distance.</summary>
        public Vector3 GetNormalEx(float xPos, float zPos)
        {
            float u = MathHelper.Clamp(xPos / XZScale, 0, HeightMap.Width - 1), v = MathHelper.Clamp(zPos / XZScale, 0, HeightMap.Height - 1);
            int x0 = (int)u, z0 = (int)v, x1 = Math.Min(x0 + 1, HeightMap.Width - 1), z1 = Math.Min(z0 + 1, HeightMap.Height - 1);
            Vector3[,] n = NormalMap.NormalStore;
            float fx = u - x0, fz = v - z0;
            return Vector3.Normalize((n[x0, z0] * (1 - fx) + n[x1, z0] * fx) * (1 - fz) + (n[x0, z1] * (1 - fx) + n[x1, z1] * fx) * fz);
        }

        private int Sample(float position, int samples)
        {
            return (int)Math.Round(MathHelper.Clamp(position / XZScale, 0, samples - 1));
        }

        /// <summary>Bilinear height at sample coordinates u, v on a grid of the given step.</summary>
        private float Interpolate(float u, float v, int step)
        {
            u = MathHelper.Clamp(u, 0, HeightMap.Width - 1);
            v = MathHelper.Clamp(v, 0, HeightMap.Height - 1);
            int x0 = (int)u / step * step, z0 = (int)v / step * step;
            int x1 = Math.Min(x0 + step, HeightMap.Width - 1), z1 = Math.Min(z0 + step, HeightMap.Height - 1);
            float fx = x1 == x0 ? 0 : (u - x0) / (x1 - x0), fz = z1 == z0 ? 0 : (v - z0) / (z1 - z0);
            float[,] h = HeightMap.HeightStore;
            float near = h[x0, z0] + (h[x1, z0] - h[x0, z0]) * fx;
            float far = h[x0, z1] + (h[x1, z1] - h[x0, z1]) * fx;
            return (near + (far - near) * fz) * YScale;
        }

        #endregion
    }
}
