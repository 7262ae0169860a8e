using System;
using System.Xml.Linq;
using Firefly.Components.Cameras;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Water
{
    /// <summary>
    /// Represents a single body of water with local reflection, refraction, and ripples.
    /// </summary>
    public class BasicWater : EntityBase, IBasicWater
    {
        #region Property variables

        private Vector2 _waveMapOffset0;
        private Vector2 _waveMapOffset1;
        private Vector2 _waveMapVelocity0;
        private Vector2 _waveMapVelocity1;

        private VertexBuffer _vertexBuffer;
        private IndexBuffer _indexBuffer;
        private Matrix _world;
        private VertexDeclaration _vertexDeclaration;
        private RenderTarget2D _refractionMap;
        private RenderTarget2D _reflectionMap;
        private Texture2D _refractionTexture;
        private Texture2D _reflectionTexture;

        private int _numberOfVerticies;
        private int _numberOfTriangles;

        /// <summary>
        /// Gets or sets the <see cref="RenderTarget2D"/> the water uses to store the refraction map.
        /// </summary>
        public RenderTarget2D RefractionMap { get { return _refractionMap; } set { _refractionMap = value; } }

        /// <summary>
        /// Gets or sets the <see cref="RenderTarget2D"/> the water uses to store the reflection map.
        /// </summary>
        public RenderTarget2D ReflectionMap { get { return _reflectionMap; } set { _reflectionMap = value; } }

        /// <summary>
        /// Gets or sets a boolean value, indicating whether the class is using a supplied
        /// <see cref="RenderTarget2D"/> for the refraction map. If this is true, the custom
        /// <see cref="RenderTarget2D"/> will be used to store the refraction map. Otherwise the class will
        /// store the refraction map in its own <see cref="RenderTarget2D"/>. This is useful for
        /// creating effects such as a waterfall.
        /// </summary>
        public bool SuppliedRefractionMap { get; set; }

        public float VerticalPosition { get; set; }

        #endregion

        #region Constructors / Destructors

        /// <summary>
        /// Create a water surface using the supplied water surface properties.
        /// </summary>
        /// <param name="properties">Properties that will affect how the surface appears.</param>
        public BasicWater(BasicWaterProperties properties)
        {
            Properties = properties;

            // Working copies. Vector2 is a struct, so animating these leaves Properties unchanged.
            _waveMapOffset0 = Properties.WaveMapOffset0;
            _waveMapOffset1 = Properties.WaveMapOffset1;

            _waveMapVelocity0 = Properties.WaveMapVelocity0;
            _waveMapVelocity1 = Properties.WaveMapVelocity1;
            // The surface sits at VerticalOffset. The clip and reflection planes in
            // UpdateWaterMaps are derived from this matrix.
            _world = Matrix.CreateTranslation(Vector3.UnitY * Properties.VerticalOffset);
            CreateWaterPlane();
        }

        private void CreateWaterPlane()
        {
            _numberOfVerticies = Properties.Width*Properties.Height;
            // Two triangles per grid cell. A 64×64 grid gives 63*63*2 = 7938. A width or height of
            // 1 gives zero triangles.
            _numberOfTriangles = (Properties.Width - 1)*(Properties.Height - 1)*2;

            var verticies = new VertexPositionTexture[_numberOfVerticies];

            Vector3[] vertices;
            int[] indices;

            GenerateGrid(Properties.Height, Properties.Width, Properties.CellSpacing, Properties.CellSpacing, Vector3.Zero,
                         out vertices, out indices);

            for (var x = 0; x < Properties.Height; x++)
                for (var y = 0; y < Properties.Width; y++)
                {
                    // Same layout as GenerateGrid's vertex order: x is the row, y the column. On a
                    // 64×64 grid, x = 1 and y = 2 give index 66. Texture coordinates run from 0 to
                    // (n-1)/n.
                    int index = x*Properties.Width + y;
                    verticies[index].Position = vertices[index];
                    verticies[index].TextureCoordinate = new Vector2(y/(float) Properties.Width,
                                                                     x/(float) Properties.Height);
                }

            _vertexBuffer = new VertexBuffer(Engine.Instance.GraphicsDevice,
                                             VertexPositionTexture.SizeInBytes*Properties.Width*Properties.Height,
                                             BufferUsage.WriteOnly);
            _vertexBuffer.SetData(verticies);

            // typeof(int) gives 32-bit indices, so grids with more than 65,536 vertices can still
            // be indexed.
            _indexBuffer = new IndexBuffer(Engine.Instance.GraphicsDevice, typeof (int), indices.Length,
                                           BufferUsage.WriteOnly);
            _indexBuffer.SetData(indices);

            _vertexDeclaration = new VertexDeclaration(Engine.Instance.GraphicsDevice,
                                                       VertexPositionTexture.VertexElements);
        }

        /// <summary>
        /// Generates a grid out of vertices and indices.
        /// </summary>
        /// <param name="rows">Number of rows in the grid.</param>
        /// <param name="columns">Number of columns in the grid.</param>
        /// <param name="dx">Size in the X direction of a cell in the grid.</param>
        /// <param name="dz">Size in the Z direction of a cell in the grid.</param>
        /// <param name="center">The center point of the grid.</param>
        /// <param name="vertices">An array of verticies which will be initialized to form the grid.</param>
        /// <param name="indices">An array of indicies which will be initialized to form the grid.</param>
        private void GenerateGrid(int rows, int columns, float dx, float dz, Vector3 center, out Vector3[] vertices,
                                  out int[] indices)
        {
            int numVertices = rows*columns;
            int rowsm = rows - 1;
            int colsm = columns - 1;
            int numFaces = rowsm*colsm*2;

            float halfHeight = rowsm*dz;

            vertices = new Vector3[numVertices];

            float deltaU = 0;
            // Row 0 starts at Z = (rows-1)*dz and each row steps toward Z = 0. For rows = 3 and dz
            // = 2, Z is 4, 2, 0. X runs from 0 to (columns-1)*dx.
            float deltaV = halfHeight;

            int k = 0;
            for (int i = 0; i < rows; ++i)
            {
                for (int j = 0; j < columns; ++j)
                {
                    vertices[k] = new Vector3(0, 0, 0);

                    vertices[k].X = j*dx + deltaU;
                    vertices[k].Z = -i*dz + deltaV;
                    vertices[k].Y = 0;

                    Matrix translation = Matrix.CreateTranslation(center);
                    vertices[k] = Vector3.Transform(vertices[k], translation);

                    ++k;
                }
            }

            indices = new int[numFaces*3];

            k = 0;
            for (int i = 0; i < rowsm; ++i)
            {
                for (int j = 0; j < colsm; ++j)
                {
                    // Two triangles per cell. For columns = 4 and cell (0,0), the indices are
                    // 0,1,4 and 4,1,5.
                    indices[k] = i*columns + j;
                    indices[k + 1] = i*columns + j + 1;
                    indices[k + 2] = (i + 1)*columns + j;

                    indices[k + 3] = (i + 1)*columns + j;
                    indices[k + 4] = i*columns + j + 1;
                    indices[k + 5] = (i + 1)*columns + j + 1;

                    k += 6;
                }
            }
        }

        #endregion

        #region Events

        private void UpdateWaterMaps(GameTime gameTime)
        {
            var waterColor = new Color(Properties.WaterColor);

            // Switch to render to the texture
            Engine.Instance.GraphicsDevice.SetRenderTarget(0, ReflectionMap);
            // Clearing to the water color means pixels the delegate never draws still read as
            // water.
            Engine.Instance.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, waterColor, 1f, 0);

            var waterPlane = new Vector4(0f, -1f, 0f, 0f);

            // Planes transform by the inverse-transpose of the matrix that moves points. With
            // _world a pure Y translation, this puts the plane at y = VerticalOffset in world
            // space.
            Matrix inverseWorld = Matrix.Invert(_world);
            inverseWorld = Matrix.Transpose(inverseWorld);

            Vector4 worldSpacePlane = Vector4.Transform(waterPlane, inverseWorld);

            // User clip planes are taken in clip space when shaders draw, so the plane is moved
            // through the inverse-transpose of _world times Camera.ViewProjection, not just the
            // world matrix.
            Matrix inverseWorldView = Matrix.Invert(_world*Camera.ViewProjection);
            inverseWorldView = Matrix.Transpose(inverseWorldView);

            Vector4 clipSpacePlane = Vector4.Transform(waterPlane, inverseWorldView);

            // Enabled before the delegate runs so the mirrored scene is cut at the water line, and
            // disabled again below so later drawing is not clipped.
            Engine.Instance.GraphicsDevice.ClipPlanes[0].IsEnabled = true;
            Engine.Instance.GraphicsDevice.ClipPlanes[0].Plane = new Plane(clipSpacePlane);

            // Mirror matrix across the world-space water plane, handed to the reflection delegate
            // to draw the scene upside down.
            Matrix reflectionMatrix = Matrix.CreateReflection(new Plane(worldSpacePlane));

            if (ReflectionDelegate != null)
                ReflectionDelegate(gameTime, reflectionMatrix);

            // Restores XNA's default cull mode after the mirrored pass, whatever state the
            // delegate left behind.
            Engine.Instance.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            Engine.Instance.GraphicsDevice.ClipPlanes[0].IsEnabled = false;

            // Switch back to render the the back buffer.
            Engine.Instance.GraphicsDevice.SetRenderTarget(0, null);

            // Read only after the target is unset. In XNA 3.x, GetTexture on a render target that
            // is still bound throws.
            _reflectionTexture = _reflectionMap.GetTexture();

            // With a supplied refraction map, no refraction pass runs here; the texture is read
            // from the supplied target.
            if (SuppliedRefractionMap)
            {
                _refractionTexture = _refractionMap.GetTexture();
                return;
            }

            Engine.Instance.GraphicsDevice.SetRenderTarget(0, RefractionMap);
            Engine.Instance.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, waterColor, 1f, 1);

            if (RefractionDelegate != null)
                RefractionDelegate(gameTime);

            Engine.Instance.GraphicsDevice.SetRenderTarget(0, null);

            _refractionTexture = _refractionMap.GetTexture();
        }

        public RefractionDelegate RefractionDelegate { get; set; }

        public ReflectionDelegate ReflectionDelegate { get; set; }

        public Vector3 SunlightDirection { get; set; }

        public Vector4 SunlightColor { get; set; }

        #endregion

        #region Inherited

        public BasicWaterProperties Properties { get; set; }

        public BasicWaterShader Shader { get; protected set; }

        public override void LoadContent()
        {
            PresentationParameters pp = Engine.Instance.GraphicsDevice.PresentationParameters;

            SurfaceFormat format = pp.BackBufferFormat;
            MultiSampleType multi = pp.MultiSampleType;
            int quality = pp.MultiSampleQuality;

            // Square targets that match the back buffer's format and multisampling. They must
            // exist before the first Update, which renders into them. A supplied refraction map is
            // kept.
            if (!SuppliedRefractionMap)
                _refractionMap = new RenderTarget2D(Engine.Instance.GraphicsDevice, Properties.RenderTargetSize,
                                                Properties.RenderTargetSize, 1, format, multi, quality);

            _reflectionMap = new RenderTarget2D(Engine.Instance.GraphicsDevice, Properties.RenderTargetSize,
                                                Properties.RenderTargetSize, 1, format, multi, quality);

            Shader = new BasicWaterShader();
            Shader.WaveMap0 = Engine.Instance.ContentManager.Load<Texture2D>("Textures/Water/" + Properties.WaveMap0);
            Shader.WaveMap1 = Engine.Instance.ContentManager.Load<Texture2D>("Textures/Water/" + Properties.WaveMap1);

            Shader.WaveMapScale = Properties.WaveMapScale;
            Shader.WaterColor = Properties.WaterColor;
            Shader.SunlightColor = Properties.SunlightColor;

            // A normalized copy goes to the shader, while Properties keeps the raw vector. Draw
            // replaces this value with the sky's direction every frame.
            Vector3 direction = Properties.SunlightDirection;
            direction.Normalize();
            Shader.SunlightDirection = direction;
            Shader.SunlightFactor = Properties.SunlightFactor;
            Shader.SunlightPower = Properties.SunlightPower;
            Shader.World = _world;
        }

        public override void UnloadContent()
        {
            Engine.Instance.ContentManager.Unload("Textures/Water/" + Properties.WaveMap0);
            Engine.Instance.ContentManager.Unload("Textures/Water/" + Properties.WaveMap1);
        }

        public override void Update(GameTime gameTime)
        {
            var elapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // Frame-rate independent scrolling. A velocity of 0.05 per second at 60 fps adds about
            // 0.00083 per frame and reaches 1 after 20 seconds.
            _waveMapOffset0 += (_waveMapVelocity0*elapsed);
            _waveMapOffset1 += (_waveMapVelocity1*elapsed);

            // Each component resets to 0 once it reaches ±1, so offsets stay within (-1, 1). Any
            // overshoot past ±1 is dropped.
            if (_waveMapOffset0.X >= 1f || _waveMapOffset0.X <= -1f)
                _waveMapOffset0.X = 0f;
            if (_waveMapOffset1.X >= 1f || _waveMapOffset1.X <= -1f)
                _waveMapOffset1.X = 0f;
            if (_waveMapOffset0.Y >= 1f || _waveMapOffset0.Y <= -1f)
                _waveMapOffset0.Y = 0f;
            if (_waveMapOffset1.Y >= 1f || _waveMapOffset1.Y <= -1f)
                _waveMapOffset1.Y = 0f;

            // Both render-to-texture passes run in Update, so Draw always uses maps from this
            // frame's Update. A Draw before the first Update passes null maps.
            UpdateWaterMaps(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Shader.ReflectionMap = _reflectionTexture;
            Shader.RefractionMap = _refractionTexture;

            Shader.WaveMapOffset0 = _waveMapOffset0;
            Shader.WaveMapOffset1 = _waveMapOffset1;
            Shader.World = _world;
            Shader.View = Camera.View;
            Shader.Projection = Camera.Projection;
            Shader.CameraPosition = Camera.Position;

            // Sunlight follows the scene's sky each frame, so the sunlight values from Properties
            // only last until the first Draw.
            Shader.SunlightColor = ParentScene.Sky.SunlightColor;
            Vector3 direction = ParentScene.Sky.SunlightDirection;
            direction.Normalize();
            Shader.SunlightDirection = direction;

            // SaveStateMode.None means render state changed by the shader is not restored
            // afterward.
            Shader.Begin(SaveStateMode.None);
            Shader.Render(_vertexDeclaration, _vertexBuffer, _indexBuffer, _numberOfVerticies, _numberOfTriangles);
            Shader.End();
        }

        public override void Load(XElement element)
        {
        }

        public override XElement Save()
        {
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _vertexBuffer.Dispose();
                _indexBuffer.Dispose();
                _vertexDeclaration.Dispose();
                // A supplied refraction map belongs to the code that supplied it.
                if (_refractionMap != null && !SuppliedRefractionMap)
                    _refractionMap.Dispose();
                if (_reflectionMap != null)
                    _reflectionMap.Dispose();
            }

            Disposed = true;
        }

        ~BasicWater()
        {
            Dispose(false);
        }

        #endregion
    }
}
