#region Using Statements
using System;
using FireFly;
using Firefly.Compositors;
using Firefly.Components.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace QuadTerrain
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Constructors

        /// <summary>
        /// Constructor of Game
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            cCamera = new Camera();
            cCamera.cameraPosition = new Vector3(200.0f, 0.0f, 200.0f);
            cCamera.Pitch = -MathHelper.PiOver2;
            graphics.PreferMultiSampling = true;
            graphics.SynchronizeWithVerticalRetrace = false;
            
            // These preferences only take effect on ApplyChanges; multisampling and vsync settings
            // set above are applied by the same call.
            graphics.PreferredBackBufferWidth = screenWidth;
            graphics.PreferredBackBufferHeight = screenHeight;
            graphics.ApplyChanges();
            // Computed from the device viewport once the back buffer has its screenWidth by
            // screenHeight size.
            cCamera.aspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / graphics.GraphicsDevice.Viewport.Height;
            // With variable time steps, movement and sun speed rely on elapsedTimingValue scaling,
            // not on a fixed frame rate.
            IsFixedTimeStep = false;
            base.Initialize();
        }

        #endregion

        #region Graphics Loadings

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // create new sprite batch for text drawing
            spriteBatch = new SpriteBatch(GraphicsDevice);

            Texture2D heightmap = Content.Load<Texture2D>("hmap_10243");
            basicFont = Content.Load<SpriteFont>("basic");

            TerrainShader terrainShader = new TerrainShader(Content.Load<Effect>("terrainShader"));
            terrainShader.DiffuseScale = 2.0f;
            terrainShader.DetailScale = 0.0f;
            terrainShader.DetailMapStrength = 2.0f;

            terrainShader.BlendTexture = Content.Load<Texture2D>("hmap_256blend");
            terrainShader.DetailTexture = Content.Load<Texture2D>("coolgrass2DOT3");
            terrainShader.RedTexture = Content.Load<Texture2D>("TexR");
            terrainShader.GreenTexture = Content.Load<Texture2D>("TexG");
            terrainShader.BlueTexture = Content.Load<Texture2D>("TexB");
            terrainShader.BaseTexture = Content.Load<Texture2D>("TexBase");

           
            // Starting sun direction; Update overwrites it every active frame, so this only
            // matters until the first update.
            terrainShader.SunlightDirection = Vector3.Normalize(new Vector3(0.5f, 0.5f, 0.8f));
            terrainShader.SunlightColor = new Vector3(2.3f, 2.0f, 1.8f);

            // Instantiate a QuadTerrain component
            _quadTerrain = new QuadTerrain(this, cCamera, terrainShader, heightmap, 33, 513, 10f, 3f);
            _quadTerrain.Initialize();
            
            // Instantiate debug compositor for drawing debug text
            _debugCompositor = new DebugCompositor(this, new Vector2(20, 40), Color.White, "basic", 0);

            // Only the terrain's primitive count and level of detail are listed; the debug
            // compositor draws them in the order added.
            _debugCompositor.RegisterCompositor(_quadTerrain.RenderedPrimitivesCompositor);
            _debugCompositor.RegisterCompositor(_quadTerrain.LevelOfDetailCompositor);
            // Enabled, so that Update counts the frames of the FPS line.
            _debugCompositor.Enabled = true;

                    // Starting level of detail; Q and E change it by 0.01 per frame while held,
                    // with no bounds.
                    lodLevel = 3.5f;

                    // Set as the device's vertex declaration before every terrain draw in Draw.
                    myVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPosition.VertexElements);
                    fillMode = FillMode.WireFrame;

        }

        #endregion

        #region Unload

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // When the window is inactive nothing updates, including the sun, camera, terrain and
            // base components.
            if (IsActive) 
            {
                // time per frame
                 elapsedTimingValue = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 10.0f;

                // Sun angle advances 0.0002 radians per millisecond, about one full circle every
                // 31 seconds.
                sunAngle += 0.002f * elapsedTimingValue;
                float sunX = (float)Math.Sin(sunAngle);
                float sunZ = (float)Math.Cos(sunAngle);
                // The fixed 0.6 keeps the sun above the horizon while its X and Z circle;
                // normalizing makes it a unit direction.
                Vector3 sunDirection = new Vector3(sunX, 0.6f, sunZ);
                sunDirection = Vector3.Normalize(sunDirection);
                _quadTerrain.Shader.SunlightDirection = sunDirection;


            //    // Update and Input handling
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back ==
                ButtonState.Pressed) Exit();

                //Input Stuff
                KeyboardState keyboardState = Keyboard.GetState();

                // Mouse deltas are measured from the point the cursor is reset to each frame, in
                // pixels, and divided by 200 into radians.
                gameMouse.UpdateMouse(screenWidth, screenHeight);
                cCamera.Yaw += -gameMouse.xSpeed / 200;
                cCamera.Pitch += -gameMouse.ySpeed / 200;

            //    // keep pitch clean :3
                if (cCamera.Pitch > MathHelper.PiOver2)
                {
                    cCamera.Pitch = MathHelper.PiOver2;
                }
                if (cCamera.Pitch < -MathHelper.PiOver2)
                {
                    cCamera.Pitch = -MathHelper.PiOver2;
                }

                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    Exit();
                }

                if (keyboardState.IsKeyDown(Keys.W))
                {
                    // Movement is 4 units per 10 ms along the view direction, so W also climbs or
                    // sinks with pitch; A, D and S use the rotation matrix axes.
                    cCamera.cameraPosition = cCamera.cameraPosition + cCamera.cameraDirection * 4.0f * elapsedTimingValue;
                }
                if (keyboardState.IsKeyDown(Keys.A))
                {
                    cCamera.cameraPosition = cCamera.cameraPosition + cCamera.camRotMatrix.Left * 4.0f * elapsedTimingValue;
                }
                if (keyboardState.IsKeyDown(Keys.D))
                {
                    cCamera.cameraPosition = cCamera.cameraPosition + cCamera.camRotMatrix.Right * 4.0f * elapsedTimingValue;
                }
                if (keyboardState.IsKeyDown(Keys.S))
                {
                    cCamera.cameraPosition = cCamera.cameraPosition + cCamera.camRotMatrix.Backward * 4.0f * elapsedTimingValue;
                }

                // Ground height under the camera, sampled after this frame's horizontal movement
                // so the checks below use the new position.
                float groundHeight = _quadTerrain.GetHeight(cCamera.cameraPosition.X, cCamera.cameraPosition.Z);

                // Holding Space suspends the fall of 1 unit per 10 ms, letting the viewer hover at
                // the current height.
                if (!keyboardState.IsKeyDown(Keys.Space))
                {
                    if (cCamera.cameraPosition.Y > groundHeight + 2.0f)
                    {
                        cCamera.cameraPosition = new Vector3(cCamera.cameraPosition.X, cCamera.cameraPosition.Y - 1.0f * elapsedTimingValue, cCamera.cameraPosition.Z);
                    }
                }

                // Applied even with Space held, so the eye never goes below 2 units above the
                // ground.
                if (cCamera.cameraPosition.Y < groundHeight + 2.0f)
                {
                    cCamera.cameraPosition = new Vector3(cCamera.cameraPosition.X, groundHeight + 2.0f, cCamera.cameraPosition.Z);
                }

                if (keyboardState.IsKeyDown(Keys.Q))
                {
                    lodLevel -= 0.01f;
                }
                if (keyboardState.IsKeyDown(Keys.E))
                {
                    lodLevel += 0.01f;
                }

            //    //  update camera
                cCamera.Updatecamera();

                _quadTerrain.LevelOfDetail = lodLevel;

                _quadTerrain.Update(gameTime);
                _debugCompositor.Update(gameTime);

                base.Update(gameTime);


                // draw wireframes
                if (keyboardState.IsKeyDown(Keys.Tab))
                {
                    // keyIsDown latches Tab so holding it advances the fill mode once, cycling
                    // wireframe, point, solid.
                    if (!keyIsDown)
                    {
                        keyIsDown = true;
                        if (fillMode == FillMode.WireFrame)
                        {
                            fillMode = FillMode.Point;
                        }
                        else
                        {
                            if (fillMode == FillMode.Point)
                            {
                                fillMode = FillMode.Solid;
                            }
                            else
                            {
                                if (fillMode == FillMode.Solid)
                                {
                                    fillMode = FillMode.WireFrame;
                                }
                            }
                        }
                    }


                }
                else
                {
                    keyIsDown = false;
                }
            
            }

            }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            //Clear Graphics device
            GraphicsDevice device = graphics.GraphicsDevice;
            device.Clear(Color.Black);
            // Fill mode is set before drawing the terrain so the Tab choice applies to it.
            device.RenderState.FillMode = fillMode;
            // The vertex declaration is reassigned each frame because other drawing can change the
            // device's.
            device.VertexDeclaration = this.myVertexDeclaration;

            
            _quadTerrain.Draw(gameTime);
            _debugCompositor.Draw(gameTime);

            spriteBatch.Begin();
            spriteBatch.End();





            base.Draw(gameTime);
        }

        // fields
        int screenWidth = 1024;
        int screenHeight = 640;


        float lodLevel;
        float sunAngle;
        float elapsedTimingValue;
        gameMouse gameMouse = new gameMouse();

        #endregion

        #region more stuff

        VertexDeclaration myVertexDeclaration;
        Camera cCamera;
        public QuadTerrain _quadTerrain;
        public SpriteFont basicFont;
        public DebugCompositor _debugCompositor;


        static GraphicsDeviceManager graphics;


        SpriteBatch spriteBatch;

        #endregion

        private FillMode fillMode;
        private bool keyIsDown = false;
    }

    class gameMouse
    {
        public float xSpeed;
        public float ySpeed;

        public void UpdateMouse(int ScreenWidth, int ScreenHeight)
        {

            // Read before resetting the cursor; resetting first would make both deltas zero.
            MouseState mouseState = Mouse.GetState();

            // changed to mid
            xSpeed = mouseState.X - 320;
            ySpeed = mouseState.Y - 240;

            // Putting the cursor back each frame keeps it from reaching a screen edge, where
            // movement would stop registering.
            Mouse.SetPosition(320, 240);
        }
    }
}
