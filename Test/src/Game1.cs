using System;
using FireFly;
using FireFly.Cameras;
using FireFly.Compositors;
using FireFly.Components.TerrainComponent;
using FireFly.Input;
using Firefly.Compositors;
using Firefly.Components.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Test
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Game
    {
        #region Private fields

        private static GraphicsDeviceManager _graphicsManager;
        private SpriteBatch _spriteBatch;
        private Camera _camera;
        private QuadTerrain _quadTerrain;
        private VertexDeclaration _vertexDeclaration;
        private DebugCompositor _debugCompositor;
        private InputManager _inputManager;
        private readonly int _screenWidth = 1024;
        private readonly int _screenHeight = 640;
        private FillMode _fillMode;
        private bool _isTabPressed;
        /// <summary>
        /// Frame time in units of 10 ms. The crouch handler also reads it, so a drop step uses the
        /// duration of the last active frame.
        /// </summary>
        private float _elapsedTime;
        /// <summary>
        /// Sun orbit angle in radians. It grows without bound; Sin and Cos wrap it.
        /// </summary>
        private float _sunAngle = 0;
        #endregion
        public Game1()
        {
            _graphicsManager = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            _camera = new Camera(this);
            _camera.Position = new Vector3(200f, 0, 200);
            _camera.Pitch = -(float)Math.PI / 2;
            // With vsync off and a variable time step, frames run uncapped. That is why the sun
            // orbit and camera drop are scaled by elapsed time rather than counted per frame.
            _graphicsManager.SynchronizeWithVerticalRetrace = false;
            _graphicsManager.PreferredBackBufferWidth = _screenWidth;
            _graphicsManager.PreferredBackBufferHeight = _screenHeight;
            // Applied before base.Initialize, which leads to LoadContent, so content is created
            // against the requested back buffer size.
            _graphicsManager.ApplyChanges();
            IsFixedTimeStep = false;

            InitializeInputManager();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            _spriteBatch = new SpriteBatch(GraphicsDevice);

            // The SunlightDirection set here holds only until the first active Update, which
            // replaces it with the orbiting sun.
            var terrainShader = new TerrainShader(Content.Load<Effect>("terrainShader"))
                                    {
                                        DiffuseScale = 2.0f,
                                        DetailScale = 0.0f,
                                        DetailMapStrength = 2.0f,
                                        BlendTexture = Content.Load<Texture2D>("hmap_256blend"),
                                        DetailTexture = Content.Load<Texture2D>("coolgrass2DOT3"),
                                        RedTexture = Content.Load<Texture2D>("TexR"),
                                        GreenTexture = Content.Load<Texture2D>("TexG"),
                                        BlueTexture = Content.Load<Texture2D>("TexB"),
                                        BaseTexture = Content.Load<Texture2D>("TexBase"),
                                        SunlightDirection = Vector3.Normalize(new Vector3(0.5f, 0.5f, 0.8f)),
                                        SunlightColor = new Vector3(2.3f, 2.0f, 1.8f)
                                    };

            _quadTerrain = new QuadTerrain(this,
                                           _camera,
                                           terrainShader,
                                           Content.Load<Texture2D>("hmap_10243"),
                                           33,
                                           513,
                                           10.0f,
                                           3.0f);
            _quadTerrain.Initialize();

            _debugCompositor = new DebugCompositor(this, new Vector2(20, 40), Color.White, "basic", 0);
            _debugCompositor.RegisterCompositor(_quadTerrain.RenderedPrimitivesCompositor);
            _debugCompositor.RegisterCompositor(_quadTerrain.LevelOfDetailCompositor);
            // Enabled, so that Update counts the frames of the FPS line.
            _debugCompositor.Enabled = true;

            _vertexDeclaration=new VertexDeclaration(GraphicsDevice,VertexPosition.VertexElements);

            _fillMode = FillMode.Solid;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Nothing advances while the window is inactive: the sun, camera, input and terrain
            // all freeze.
            if (IsActive)
            {

                // Milliseconds divided by 10. A 60 Hz frame of about 16.7 ms gives 1.67.
                _elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 10.0f;

                // At 0.002 rad per 10 ms the angle gains 0.2 rad per second, so one full orbit
                // takes about 31 s.
                _sunAngle += 0.002f * _elapsedTime;
                float x = (float)Math.Sin(_sunAngle);
                float z = (float)Math.Cos(_sunAngle);
                Vector3 sunDirection = new Vector3(x, 0.6f, z);
                // The unnormalized length is sqrt(1 + 0.36) ≈ 1.166, so the sun keeps a fixed
                // height of y ≈ 0.51 while circling.
                sunDirection = Vector3.Normalize(sunDirection);

                _quadTerrain.Shader.SunlightDirection = sunDirection;

                _camera.Update(gameTime);
                _inputManager.Update(gameTime);
                // The terrain updates after the camera, so anything it reads from the shared
                // camera reflects this frame's movement.
                _quadTerrain.Update(gameTime);
                _debugCompositor.Update(gameTime);

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The vertex declaration is set every frame before any drawing.
            _graphicsManager.GraphicsDevice.VertexDeclaration = _vertexDeclaration;

            GraphicsDevice.Clear(Color.Black);

            // Rasterize based on limitations.
            _graphicsManager.GraphicsDevice.RenderState.FillMode = _fillMode;

            // Apply the terrain effect: Draw the terrain.
            _quadTerrain.Draw(gameTime);

			_debugCompositor.Draw(gameTime);

            _spriteBatch.Begin();
           _spriteBatch.End();

            base.Draw(gameTime);
        }

        // Exit.
        #region Command handlers

        /// <summary>
        /// Handles the exit action.
        /// </summary>
        /// <param name="data">
        /// A <see cref="T:System.Object"/>
        /// </param>
        void exitAction_Invoked(object data)
        {
            // Only a Down state exits; other states and non-KeyState data are ignored.
            if ((data is KeyState) && ((KeyState)data == KeyState.Down))
                Exit();
        }

        /// <summary>
        /// Handles the fill mode toggle action.
        /// </summary>
        /// <param name="data">
        /// A <see cref="T:System.Object"/>
        /// </param>
        void toggleFillMode_Invoked(object data)
        {
            if (data is KeyState)
            {
                switch ((KeyState)data)
                {
                    case KeyState.Down:
                        // The latch makes a held key advance the mode once per press, not once per
                        // call.
                        if (!_isTabPressed)
                        {
                            _isTabPressed = true;
                            // Cycle order is Solid, Point, WireFrame, then back to Solid.
                            if (_fillMode == FillMode.Point)
                                _fillMode = FillMode.WireFrame;
                            else if (_fillMode == FillMode.WireFrame)
                                _fillMode = FillMode.Solid;
                            else if (_fillMode == FillMode.Solid)
                                _fillMode = FillMode.Point;
                        }
                        break;

                    case KeyState.Up:
                        // Releasing the key re-arms the latch for the next press.
                        _isTabPressed = false;
                        break;
                    default:
                        break;
                }
            }
        }

        // Crouch or stop crouching.
        /// <summary>
        /// Handles the crouch action.
        /// </summary>
        /// <param name="data">
        /// A <see cref="T:System.Object"/>
        /// </param>
        void shiftAction_Invoked(object data)
        {
            if (data is KeyState)
            {
                // Elevation is read for every key state because the clamp below applies to all of
                // them.
                var elevation = _quadTerrain.GetHeight(_camera.Position.X, _camera.Position.Z);

                // On Up the camera sinks 1 unit per 10 ms, which is 100 units per second. A step
                // can overshoot below terrain height plus 25, and the clamp below lifts it back in
                // the same call.
                if ((KeyState)data == KeyState.Up)
                {
                    // Move down.
                    if (_camera.Position.Y > elevation + 25.0f)
                        _camera.Position = new Vector3(_camera.Position.X, _camera.Position.Y - 1.0f * _elapsedTime, _camera.Position.Z);
                }
                // Move up if below elevation. Useful for elevation changes.
                if (_camera.Position.Y < elevation + 25.0f)
                    _camera.Position = new Vector3(_camera.Position.X, elevation + 25.0f, _camera.Position.Z);
            }
        }

        /// <summary>
        /// Handles the level of detail decrease action.
        /// </summary>
        /// <param name="data">
        /// A <see cref="T:System.Object"/>
        /// </param>
        void minusAction_Invoked(object data)
        {
            // Each Down call lowers the level of detail by 0.01. No lower bound is checked here.
            if ((data is KeyState) && ((KeyState)data == KeyState.Down))
                _quadTerrain.LevelOfDetail -= 0.01f;
        }

        /// <summary>
        /// Handles the level of detail increase action.
        /// </summary>
        /// <param name="data">
        /// A <see cref="T:System.Object"/>
        /// </param>
        void plusAction_Invoked(object data)
        {
            // Each Down call raises it by 0.01, with no upper bound checked here.
            if ((data is KeyState) && ((KeyState)data == KeyState.Down))
                _quadTerrain.LevelOfDetail += 0.01f;
        }

        #endregion
    }
}
