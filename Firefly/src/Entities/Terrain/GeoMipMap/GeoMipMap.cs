using System;
using System.Collections.Generic;
using Firefly.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Terrain.GeoMipMap
{
    /// <summary>
    /// A height map drawn as a quadtree of TerrainNode patches. Every patch has PatchSize vertices a
    /// side, so a node nearer the root covers more ground with a coarser step. Each Update picks the
    /// patches to draw from their distance to the camera and LevelOfDetail, keeps neighbours within
    /// one level of each other, stitches the edges that meet a coarser neighbour, culls patches
    /// outside the camera's frustum and copies the indices of the rest, nearest first, into one
    /// index list per vertex buffer.
    /// </summary>
    public class GeoMipMap : EntityBase, IGeoMipMap
    {
        #region Fields

        /// <summary>
        /// TerrainNode's variant for each of the levels' stitching values: its Up edge is its far
        /// row (larger z), the levels' Up the near one, so Up and Down swap, and so do the corners.
        /// </summary>
        private static readonly int[] _stitchingVersions = { 0, 3, 2, 1, 4, 6, 5, 8, 7 };

        /// <summary>The nodes of each depth, indexed [x, z] in patches of that depth.</summary>
        private TerrainNode[][,] _nodes;
        private GeoMipMapLevels _levels;
        private int[][] _vertexIndices;
        private int[] _renderedIndices;
        private DynamicIndexBuffer[] _dynamicIndexBuffers;

        #endregion

        #region Constructors

        /// <summary>
        /// The height map needs 2^n + 1 pixels a side; PatchSize and VertexBufferSize also need
        /// 2^m + 1, with VertexBufferSize at least PatchSize.
        /// </summary>
        public GeoMipMap(GeoMipMapProperties properties)
        {
            Properties = properties;
        }

        #endregion

        #region Properties

        public GeoMipMapProperties Properties { get; set; }
        public GeoMipMapShader Shader { get; private set; }
        public HeightMap HeightMap { get; private set; }
        public NormalMap NormalMap { get; private set; }
        public VertexMap VertexMap { get; private set; }

        public Vector3 SunlightDirection
        {
            get { return Properties.SunlightDirection; }
            set { Properties.SunlightDirection = value; if (Shader != null) Shader.SunlightDirection = value; }
        }

        public Vector3 SunlightColor
        {
            get { return Properties.SunlightColor; }
            set { Properties.SunlightColor = value; if (Shader != null) Shader.SunlightColor = value; }
        }

        public Vector3 AmbientLightColor
        {
            get { return Properties.AmbientLightColor; }
            set { Properties.AmbientLightColor = value; if (Shader != null) Shader.AmbientLightColor = value; }
        }

        public int PatchSize { get { return Properties.PatchSize; } }
        public int VertexBufferSize { get { return Properties.VertexBufferSize; } }
        public int HorizontalScale { get { return Properties.HorizontalScale; } }
        public int VerticalScale { get { return Properties.VerticalScale; } }
        public int Width { get { return HeightMap.Width; } }
        public int Height { get { return HeightMap.Height; } }

        public float LevelOfDetail
        {
            get { return Properties.LevelOfDetail; }
            set { Properties.LevelOfDetail = value; }
        }

        public DynamicIndexBuffer[] DynamicIndexBuffers { get { return _dynamicIndexBuffers; } }

        /// <summary>The indices drawn from each vertex buffer by the last Update's choice of patches.</summary>
        public int[] RenderedIndices { get { return _renderedIndices; } }

        public List<IQuadTreeNode> NodeList { get; private set; }
        /// <summary>The patches drawn this frame, nearest to the camera first.</summary>
        public List<IQuadTreeNode> SortedNodeList { get; private set; }
        public int MaxNodeDepth { get; private set; }
        public IQuadTreeNode Root { get; private set; }

        #endregion

        #region Content

        /// <summary>
        /// Loads the height map and shader, then builds the normal and vertex maps, the tree of
        /// patches down to one patch per PatchSize vertices, and index lists big enough for every
        /// patch of a vertex buffer.
        /// </summary>
        public override void LoadContent()
        {
            HeightMap = new HeightMap(Properties.HeightMap, Properties.SmoothingPasses);
            NormalMap = new NormalMap(HeightMap, VerticalScale, HorizontalScale);
            VertexMap = new VertexMap(HeightMap, VertexBufferSize, VerticalScale, HorizontalScale);
            LoadShader();

            MaxNodeDepth = (int)Math.Round(Math.Log((HeightMap.Height - 1) / (PatchSize - 1), 2));
            _levels = new GeoMipMapLevels(MaxNodeDepth);
            NodeList = new List<IQuadTreeNode>();
            SortedNodeList = new List<IQuadTreeNode>();
            int[] capacity = new int[VertexMap.Count + 1];

            _nodes = GeoMipMapLevels.Build<TerrainNode>(MaxNodeDepth, (depth, x, z, parent) =>
            {
                int size = (HeightMap.Height - 1) >> depth;
                TerrainNode node = new TerrainNode(HeightMap.Width, HeightMap.Height, ref NormalMap.NormalStore, PatchSize,
                                                   VertexBufferSize, HorizontalScale, depth, new Vector2(x * size, z * size),
                                                   parent, ref VertexMap.Verticies);
                NodeList.Add(node);
                capacity[node.VertexIndex] += node.RenderedIndicesCount;
                return node;
            });
            Root = _nodes[0][0, 0];

            _vertexIndices = new int[capacity.Length][];
            _renderedIndices = new int[capacity.Length];
            _dynamicIndexBuffers = new DynamicIndexBuffer[capacity.Length];
            for (int i = 0; i < capacity.Length; i++)
            {
                _vertexIndices[i] = new int[Math.Max(capacity[i], 1)];
                _dynamicIndexBuffers[i] = new DynamicIndexBuffer(Engine.Instance.GraphicsDevice, typeof(int), _vertexIndices[i].Length, BufferUsage.WriteOnly);
            }
        }

        private void LoadShader()
        {
            Shader = new GeoMipMapShader();
            Shader.BlendTexture = LoadTexture(Properties.BlendTexture);
            Shader.DetailTexture = LoadTexture(Properties.DetailTexture);
            Shader.RedTexture = LoadTexture(Properties.RedTexture);
            Shader.GreenTexture = LoadTexture(Properties.GreenTexture);
            Shader.BlueTexture = LoadTexture(Properties.BlueTexture);
            Shader.BlackTexture = LoadTexture(Properties.BlackTexture);
            Shader.NormalTexture = NormalMap.NormalTexture;
            Shader.SunlightDirection = Properties.SunlightDirection;
            Shader.SunlightColor = Properties.SunlightColor;
            Shader.AmbientLightColor = Properties.AmbientLightColor;
            Shader.HighQualityDetailMapping = Properties.HighQualityDetailMapping;
            Shader.DiffuseScale = Properties.DiffuseScale;
            Shader.DetailScale = Properties.DetailScale;
            Shader.DetailMapStrength = Properties.DetailMapStrength;
            Shader.GlobalScale = Properties.GlobalScale;
            Shader.FogDensity = Properties.FogDensity;
            Shader.FogColor = Properties.FogColor;
        }

        private static Texture2D LoadTexture(string name)
        {
            return Engine.Instance.ContentManager.Load<Texture2D>("Textures/Terrain/" + name);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;

            // A node is split while the camera is nearer than LevelOfDetail times its width.
            _levels.Choose((depth, x, z) =>
            {
                TerrainNode node = _nodes[depth][x, z];
                BoundingBox box = node.BoundingBox;
                node.DistanceFromCamera = Vector3.Distance(Camera.Position, (box.Min + box.Max) / 2);
                return node.DistanceFromCamera < LevelOfDetail * (node.ScaleFactor - 1) * HorizontalScale;
            });

            SortedNodeList.Clear();
            Array.Clear(_renderedIndices, 0, _renderedIndices.Length);
            _levels.Collect(Collect);
            SortedNodeList.Sort((a, b) => ((TerrainNode)a).DistanceFromCamera.CompareTo(((TerrainNode)b).DistanceFromCamera));

            foreach (TerrainNode node in SortedNodeList)
            {
                node.CopyIndices(ref _vertexIndices, ref _renderedIndices);
                _renderedIndices[node.VertexIndex] += node.Indices[node.StitchingVersion].Length;
            }

            // Filled here, because the water draws the terrain's reflection and refraction in its
            // own Update, before Draw.
            for (int i = 0; i < _renderedIndices.Length; i++)
            {
                if (_renderedIndices[i] > 0)
                    _dynamicIndexBuffers[i].SetData(_vertexIndices[i]);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Keeps a drawn node that is inside the camera's frustum, with the index variant that
        /// stitches it to its coarser neighbours.
        /// </summary>
        private void Collect(int depth, int x, int z, int stitching)
        {
            TerrainNode node = _nodes[depth][x, z];
            if (!Camera.BoundingFrustum.Intersects(node.BoundingBox))
                return;

            node.StitchingVersion = _stitchingVersions[stitching];
            SortedNodeList.Add(node);
        }

        /// <summary>
        /// Draws the patches chosen by the last Update, then the registered components.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
                return;

            Render(Matrix.Identity);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the terrain mirrored by the water's reflection matrix; the mirror turns the
        /// triangles' winding, so the other face is culled.
        /// </summary>
        public void DrawReflection(GameTime gameTime, Matrix world)
        {
            Engine.Instance.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
            Render(world);
        }

        public void DrawRefraction(GameTime gameTime)
        {
            Render(Matrix.Identity);
        }

        private void Render(Matrix world)
        {
            Shader.World = world;
            Shader.View = Camera.View;
            Shader.Projection = Camera.Projection;
            Shader.InverseView = Matrix.Invert(Camera.View);

            Shader.Begin();
            Shader.Render(ref _dynamicIndexBuffers, VertexMap, ref _renderedIndices);
            Shader.End();
        }

        #endregion

        #region Heights and Normals

        /// <summary>
        /// The height map interpolated between its four nearest samples, in world units; points off
        /// the map take the height of its nearest edge.
        /// </summary>
        public float GetHeight(float x, float z)
        {
            return GeoMipMapLevels.Interpolate(HeightMap.HeightStore, x / HorizontalScale, z / HorizontalScale, 1) * VerticalScale;
        }

        /// <summary>The height of the nearest sample, not interpolated.</summary>
        public float GetHeightEx(float x, float z)
        {
            return HeightMap.HeightStore[Sample(x, HeightMap.Width), Sample(z, HeightMap.Height)] * VerticalScale;
        }

        /// <summary>The height of the mesh drawn this frame: interpolated on the covering patch's step.</summary>
        public float GetLodHeight(float x, float z)
        {
            return _levels.LodHeight(HeightMap.HeightStore, x / HorizontalScale, z / HorizontalScale, PatchSize) * VerticalScale;
        }

        /// <summary>The normal of the nearest sample.</summary>
        public Vector3 GetNormal(float x, float z)
        {
            return NormalMap.NormalStore[Sample(x, HeightMap.Width), Sample(z, HeightMap.Height)];
        }

        /// <summary>The normals of the four nearest samples, blended by distance.</summary>
        public Vector3 GetNormalEx(float x, float z)
        {
            return GeoMipMapLevels.Interpolate(NormalMap.NormalStore, x / HorizontalScale, z / HorizontalScale);
        }

        /// <summary>
        /// The deepest node under startNode whose ground covers the world point (x, z), or null when
        /// startNode does not cover it.
        /// </summary>
        public INode NodeFromPoint(float x, float z, INode startNode)
        {
            TerrainNode node = startNode as TerrainNode;
            if (node == null || x < node.BoundingBox.Min.X || x > node.BoundingBox.Max.X || z < node.BoundingBox.Min.Z || z > node.BoundingBox.Max.Z)
                return null;

            foreach (IQuadTreeNode child in new[] { node.LeftUpNode, node.RightUpNode, node.LeftDownNode, node.RightDownNode })
            {
                INode found = NodeFromPoint(x, z, child);
                if (found != null)
                    return found;
            }
            return node;
        }

        private int Sample(float position, int samples)
        {
            return GeoMipMapLevels.Nearest(position / HorizontalScale, samples);
        }

        #endregion
    }
}
