/*
 * Holds one lazily created Engine that owns the game's graphics device manager, sprite batch,
 * service container and its input, resource and scene managers. Calls must follow an order: set
 * Game first, because that creates the graphics device manager. Then call Initialize and
 * LoadContent, which builds the managers. After that, Update, BeginDraw and EndDraw run each
 * frame, and UnloadContent runs at the end. ActiveScene and Camera both read the scene manager's
 * active scene.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Framework;
using Firefly.Services;
using Firefly.SceneManagement;
using Firefly.Input;
using Firefly.Components;
using Firefly.Components.Cameras;
#endregion

namespace Firefly 
{
    /// <summary>
    /// Singleton Class
    /// The Engine encapsulates all the required framework services,
    /// along with:
    /// - Input management using InputManager class
    /// - Resource management, serving up commonly used and reusable
    ///   resources such as:
    ///     - Textures
    ///     - Meshes
    ///     - Particle Systems
    ///     - Audio Files
    /// - Scene manangement, which programmatically places
    ///   an organizes the World together using SceneProviders.
    /// </summary>
    public sealed class Engine : IHasContent, IHasCamera
    {
        #region Singleton Pattern Components
        //Use a nested subclass for laziness and rewiring
        class Nested
        {
            /// <summary>
            /// The empty static constructor stops the type being marked beforefieldinit, so the
            /// Engine is built when Nested is first touched, which is the first read of Instance.
            /// </summary>
            static Nested() { }
            internal static readonly Engine instance = new Engine();
        }

        //Singleton accessor
        public static Engine Instance
        {
            get { return Nested.instance; }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an Engine.
        /// </summary>
        Engine()
        {
        }
        #endregion

        #region Fields
        Game _game;
        VertexDeclaration _vertexDeclaration;
        GraphicsDeviceManager _graphicsDeviceManager;
        #endregion

        #region Properties
        public Game Game
        {
            set
            {
                _game = value;
                // Every set builds a new GraphicsDeviceManager for the game, and this manager is
                // what Initialize, LoadContent and GraphicsDevice read.
                _graphicsDeviceManager = new GraphicsDeviceManager(_game);
            }

            get { return _game; }
        }
        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        public float AspectRatio
        {
            // Returns 0 until Game is set, and after that the viewport's ratio, so an 800 by 600
            // viewport gives about 1.333.
            get { return (_graphicsDeviceManager != null ? _graphicsDeviceManager.GraphicsDevice.Viewport.AspectRatio : 0f); }
        }
        public GraphicsDevice GraphicsDevice
        {
            // There is no null check, so reading this before Game is set throws.
            get { return _graphicsDeviceManager.GraphicsDevice; }
        }
        public SpriteBatch SpriteBatch { get; private set; }
        public ServiceContainer ServiceManager { get; private set; }
        public ResourceManager ContentManager { get; private set; }
        public InputManager InputManager { get; private set; }
        public SceneManager SceneManager { get; private set; }
        public IScene ActiveScene {  get { return SceneManager.ActiveScene; } }
        public FillMode FillMode { get; set; }
        #endregion

        #region IFrameworkElement Members
        public void Initialize(int screenWidth, int screenHeight)
        {
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            FillMode = FillMode.Solid;

            // Turns vertical sync off and asks for the requested back buffer size, and
            // ApplyChanges below commits these settings to the device.
            _graphicsDeviceManager.SynchronizeWithVerticalRetrace = false; 
            _graphicsDeviceManager.PreferredBackBufferWidth = ScreenWidth;
            _graphicsDeviceManager.PreferredBackBufferHeight = ScreenHeight;
            _graphicsDeviceManager.GraphicsDevice.RenderState.FillMode = FillMode.Solid;
            _graphicsDeviceManager.ApplyChanges();
        }

        public void Update(GameTime gameTime)
        {
            // Input is read before scenes update, so scenes act on this frame's input.
            InputManager.Update(gameTime);
            SceneManager.Update(gameTime);
        }

        public void BeginDraw(GameTime gameTime)
        {
            // Fill mode and vertex declaration are set every frame before clearing and drawing, so
            // a FillMode change shows on the next frame.
            GraphicsDevice.RenderState.FillMode = this.FillMode;
            GraphicsDevice.VertexDeclaration = _vertexDeclaration;

            GraphicsDevice.Clear(Color.CornflowerBlue);
            SceneManager.Draw(gameTime);
        }

        public void EndDraw()
        {
            SpriteBatch.Begin();
            SpriteBatch.End();
        }

        public void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            // This declaration uses position-only vertex elements and is the one BeginDraw sets on
            // the device.
            _vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPosition.VertexElements);

            ServiceManager = new ServiceContainer();
            // ResourceManager is built from this container further down, after the graphics
            // service and the quad renderer have both been added.
            ServiceManager.AddService(typeof(IGraphicsDeviceService), _graphicsDeviceManager);

            //Create a common Quad Renderer
            QuadRenderer quad = new QuadRenderer();
            quad.LoadContent();
            ServiceManager.AddService(typeof(QuadRenderer), quad);
            

            ContentManager = new ResourceManager(ServiceManager);
            InputManager = new InputManager();
            SceneManager = new SceneManager();
        }

        /// <summary>
        /// ContentManager only exists after LoadContent, so calling this earlier throws a null
        /// reference.
        /// </summary>
        public void UnloadContent()
        {
            // Unload the content manager
            ContentManager.Unload();
        }
        #endregion
        
        #region IHasCamera Members
        public ICamera Camera
        {
            get
            {
                return SceneManager.ActiveScene.ActiveCamera;
            }
            // The camera can be read from the active scene but not set here, and any set throws
            // NotImplementedException.
            set { throw new NotImplementedException("This propertie's setter is purpously not implemented."); }
        }
        #endregion
    }
}
