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
        private GeoMipMapLevels _levels;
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
            Visible = true;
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
        public bool Visible { get; set; }
        public int DrawOrder { get; set; }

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
        public event EventHandler VisibleChanged;
        public event EventHandler DrawOrderChanged;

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
            _levels = new GeoMipMapLevels(MaxNodeDepth);
            NodeList = new List<IQuadTreeNode>();
            SortedNodeList = new List<IQuadTreeNode>();
            int[] capacity = new int[VertexMap.Count + 1];

            _nodes = GeoMipMapLevels.Build<GeoMipMapNode>(MaxNodeDepth, (depth, x, z, parent) =>
            {
                int size = (HeightMap.Height - 1) >> depth;
                GeoMipMapNode node = new GeoMipMapNode(HeightMap.Width, HeightMap.Height, ref NormalMap.NormalStore, PatchSize,
                                                       VertexBufferSize, (int)XZScale, depth, new Vector2(x * size, z * size),
                                                       parent, ref VertexMap.Verticies);
                NodeList.Add(node);
                capacity[node.VertexIndex] += node.RenderedIndicesCount;
                return node;
            });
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
            _levels.Choose((depth, x, z) =>
            {
                GeoMipMapNode node = _nodes[depth][x, z];
                BoundingBox box = node.BoundingBox;
                node.DistanceFromCamera = Vector3.Distance(Camera.Position, (box.Min + box.Max) / 2);
                return node.DistanceFromCamera < LevelOfDetail * (node.Scale - 1) * XZScale;
            });

            SortedNodeList.Clear();
            Array.Clear(_renderedIndices, 0, _renderedIndices.Length);
            _levels.Collect(Collect);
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
        /// Keeps a drawn node that is inside the camera's frustum, with the index variant that
        /// stitches it to its coarser neighbours.
        /// </summary>
        private void Collect(int depth, int x, int z, int stitching)
        {
            GeoMipMapNode node = _nodes[depth][x, z];
            if (Camera.BoundingFrustum != null && !Camera.BoundingFrustum.Intersects(node.BoundingBox))
                return;

            node.StitchingVersion = stitching;
            SortedNodeList.Add(node);
        }

        public void Draw(GameTime gameTime)
        {
            if (!Visible)
                return;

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

        /// <summary>The height of the nearest sample, not interpolated.</summary>
        public float GetHeight(float xPos, float zPos)
        {
            return HeightMap.HeightStore[Sample(xPos, HeightMap.Width), Sample(zPos, HeightMap.Height)] * YScale;
        }

        /// <summary>
        /// The height map interpolated between its four nearest samples, in world units; points off
        /// the map take the height of its nearest edge.
        /// </summary>
        public float GetHeightEx(float xPos, float zPos)
        {
            return GeoMipMapLevels.Interpolate(HeightMap.HeightStore, xPos / XZScale, zPos / XZScale, 1) * YScale;
        }

        /// <summary>The height of the mesh drawn this frame: interpolated on the covering patch's step.</summary>
        public float GetLODHeight(float xPos, float zPos)
        {
            return _levels.LodHeight(HeightMap.HeightStore, xPos / XZScale, zPos / XZScale, PatchSize) * YScale;
        }

        /// <summary>The normal of the nearest sample.</summary>
        public Vector3 GetNormal(float xPos, float zPos)
        {
            return NormalMap.NormalStore[Sample(xPos, HeightMap.Width), Sample(zPos, HeightMap.Height)];
        }

        /// <summary>The normals of the four nearest samples, blended by distance.</summary>
        public Vector3 GetNormalEx(float xPos, float zPos)
        {
            return GeoMipMapLevels.Interpolate(NormalMap.NormalStore, xPos / XZScale, zPos / XZScale);
        }

        private int Sample(float position, int samples)
        {
            return GeoMipMapLevels.Nearest(position / XZScale, samples);
        }

        #endregion
    }
}
