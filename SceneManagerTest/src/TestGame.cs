/*
 * Sets up and runs a small test game: it hooks into the Engine singleton, loads a scene from XML,
 * shows on-screen text for debug data and key help, and maps keys and the mouse to actions. XNA
 * runs Initialize, then LoadContent, then Update and Draw each frame. LoadContent must add the
 * scene before it binds input and attaches the wireframe overlay, because both read the active
 * scene's camera, sky and terrain. EntityParser builds the custom sky dome while the scene loads,
 * and ProcessKeyMap handles the game's own key actions.
 */
using System.Xml.Linq;
using Firefly;
using Firefly.Compositors;
using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Entities;
using Firefly.Entities.Skies;
using Firefly.Framework;
using Firefly.Input;
using Firefly.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SceneManagerTest.Entities.Skies;

namespace SceneManagerTest
{
    /// <summary>
    /// ProcessKeyMap matches on these strings, so a name passed to MapKey must equal a case label
    /// there or the key does nothing.
    /// </summary>
    public struct TestActions
    {
        public const string ToggleFillMode = "ToggleFillMode";
        public const string Exit = "Exit";
        public const string ToggleTerrainOverlay = "ToggleTerrainOverlay";
    }

    public class TestGame : Game, IKeyMapProcessor
    {
        #region Fields
        /// <summary>
        /// Passed to Engine.Initialize, and the height is also used to place the input-help text
        /// near the bottom edge.
        /// </summary>
        private int _screenWidth = 800;
        private int _screenHeight = 600;

        private float _elapsedTime;

        /// <summary>
        /// Debug block: a header, then FPS, camera position, sky theta and rendered index count.
        /// </summary>
        TextCompositorCollection _debugCompositor;
        TextCompositor _cameraPosition;
        TextCompositor _skyTheta;
        TextCompositor _terrainRenderedIndices;

        /// <summary>
        /// Input-help block: a header plus two lines of key bindings.
        /// </summary>
        TextCompositorCollection _testInfo;
        TextCompositor _movementMapping;
        TextCompositor _terrainMapping;

        /// <summary>
        /// Overlay attached to the active terrain and shown or hidden by ToggleTerrainOverlay.
        /// </summary>
        private WireframeComponent _wireframeComponent;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        public TestGame()
        {
            // Set in the constructor so Engine.Instance already refers to this game when
            // Initialize and LoadContent call into the engine.
            Engine.Instance.Game = this;
        }
        #endregion

        #region Input Methods
        /// <summary>
        /// Initializes the InputManager and binds all the mouse and keys accordingly
        /// </summary>
        private void InitializeInputManager()
        {
            //Reset the Mouse after the update occurs.
            Engine.Instance.InputManager.ResetMouseAfterUpdate = true;

            //Binds the Key actions that are un-related to the camera.
            Engine.Instance.InputManager.MapKey(new Keys[] { Keys.Escape }, this, TestActions.Exit);
            Engine.Instance.InputManager.MapKey(new Keys[] { Keys.F1 }, this, TestActions.ToggleFillMode);
            // Both keys are given as one binding for the overlay toggle.
            Engine.Instance.InputManager.MapKey(new Keys[] { Keys.RightControl, Keys.O }, this, TestActions.ToggleTerrainOverlay);

            //Bind the WASD keys for camera movment.
            Engine.Instance.InputManager.MapKey(
                new Keys[] { Keys.W },
                Engine.Instance.SceneManager.ActiveCamera,
                CameraActions.MoveForward);
            Engine.Instance.InputManager.MapKey(
                new Keys[] { Keys.S },
                Engine.Instance.SceneManager.ActiveCamera,
                CameraActions.MoveBackward);
            Engine.Instance.InputManager.MapKey(
                new Keys[] { Keys.A },
                Engine.Instance.SceneManager.ActiveCamera,
                CameraActions.MoveLeft);
            Engine.Instance.InputManager.MapKey(
                new Keys[] { Keys.D },
                Engine.Instance.SceneManager.ActiveCamera,
                CameraActions.MoveRight);
            // Space moves the camera up; the help text lists it as Hover.
            Engine.Instance.InputManager.MapKey(
                new Keys[] { Keys.Space },
                Engine.Instance.SceneManager.ActiveCamera,
                CameraActions.MoveUp);

            //Binds the Mouse for camera movement.
            Engine.Instance.InputManager.MapMouseAxis(Engine.Instance.SceneManager.ActiveScene.ActiveCamera);

            //Binds the ExtendedSkyDome.
            if (Engine.Instance.SceneManager.ActiveScene.Sky is ExtendedSkyDome)
                Engine.Instance.InputManager.MapMouseScrollWheel(
                    Engine.Instance.SceneManager.ActiveScene.Sky as ExtendedSkyDome);
        }
        #endregion

        #region XNA Methods
        /// <summary>
        /// Initializes the game
        /// </summary>
        protected override void Initialize()
        {
            // XNA's base.Initialize calls LoadContent, so the engine is set up before
            // Engine.LoadContent and the scene load run.
            Engine.Instance.Initialize(_screenWidth, _screenHeight);

            // Variable time step: Update runs once per frame with however much time actually
            // passed.
            IsFixedTimeStep = false;

            base.Initialize();
        }

        /// <summary>
        /// Loads all the content
        /// </summary>
        protected override void LoadContent()
        {
            Engine.Instance.LoadContent();

            // EntityParser is the callback for scene elements the engine hands to the game; this
            // call sets the active scene that later steps read.
            Engine.Instance.SceneManager.Add("TestScene.xml", EntityParser);

            #region Compositors
            //Add Debug Stuff
            _debugCompositor = new TextCompositorCollection(new Vector2(20, 10), Color.White, null, 0, 1.0f, 0.0f);

            // Kept in fields so Update can rewrite their text each frame.
            _cameraPosition = new TextCompositor();
            _skyTheta = new TextCompositor();
            _terrainRenderedIndices = new TextCompositor();

            _debugCompositor.RegisterCompositor(new FPSCompositor());
            _debugCompositor.RegisterCompositor(_cameraPosition);
            _debugCompositor.RegisterCompositor(_skyTheta);
            _debugCompositor.RegisterCompositor(_terrainRenderedIndices);

            //Add Test Info
            _testInfo = new TextCompositorCollection(
                new Vector2(20, _screenHeight - (_debugCompositor.SpriteFont.MeasureString("Y").Y * 0.75f * 3)),
                Color.White, null, 0, 0.75f, 0.0f);

            _movementMapping = new TextCompositor();
            _terrainMapping = new TextCompositor();

            // Header plus these two lines makes three lines at scale 0.75, which is why the
            // position above subtracts three scaled line heights.
            _testInfo.RegisterCompositor(_movementMapping);
            _testInfo.RegisterCompositor(_terrainMapping);
            #endregion

            // Must come after the scene load, as it reads the active camera and checks the active
            // sky's type.
            InitializeInputManager();

            _wireframeComponent = new WireframeComponent();
            _wireframeComponent.LoadContent();

            // Requires the active zone of the loaded scene to have a terrain.
            Engine.Instance.SceneManager.ActiveScene.ActiveZone.Terrain.RegisterComponent(_wireframeComponent);
        }

        /// <summary>
        /// Builds the entity named by the element's SubType; an ExtendedSkyDome is loaded,
        /// initialized with the scene as parent, then given its content.
        /// </summary>
        private object EntityParser(Scene parent, XElement element)
        {
            // Element.Attribute returns null when SubType is missing, so reading Value then
            // throws.
            var subType = element.Attribute("SubType").Value;

            switch (subType)
            {
                case "ExtendedSkyDome":
                {
                    // The sky is set on the scene directly and also returned.
                    parent.Sky = new ExtendedSkyDome();

                    (parent.Sky as ISerializable).Load(element);
                    (parent.Sky as IEntity).Initialize(null, parent);
                    (parent.Sky as IHasContent).LoadContent();

                    return parent.Sky;
                }
            }

            // Any other SubType gives null.
            return null;
        }

        /// <summary>
        /// Unloads the content.
        /// </summary>
        protected override void UnloadContent()
        {
            
        }

        /// <summary>
        /// Updates the game by the amount deltaTime
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        protected override void Update(GameTime gameTime)
        {
            // Frame time in milliseconds divided by 10; a 16.7 ms frame gives 1.67.
            _elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 10;

            // The engine updates first so the text below shows this frame's camera and sky state.
            Engine.Instance.Update(gameTime);

            _debugCompositor.Text = "Debug Information:";

            _cameraPosition.Text = "Camera Position: " +
            Engine.Instance.SceneManager.ActiveScene.ActiveCamera.Position.ToString();

            // If the sky is not an ISkyDome the cast gives null and reading Theta throws.
            _skyTheta.Text = "SkyDome Theta: " +
            (Engine.Instance.SceneManager.ActiveScene.Sky as ISkyDome).Theta.ToString();

            // Sums every entry of the terrain's RenderedIndices; for entries 300 and 120 the shown
            // total is 420.
            int rendIndices = 0;
            for (int i = 0; i < Engine.Instance.SceneManager.ActiveScene.ActiveZone.Terrain.RenderedIndices.Length; i++)
            {
                rendIndices += Engine.Instance.SceneManager.ActiveScene.ActiveZone.Terrain.RenderedIndices[i];
            }
            _terrainRenderedIndices.Text = "Rendered Indices: " + rendIndices;

            _testInfo.Text = "Input Bindings:";

            _movementMapping.Text =
                "Left[A] Right[D] Forward[W] Backward[S]";
            _terrainMapping.Text =
                "Toggle FillMode[F1] Hover[Space] Wireframe Overlay[RCtrl + O]";

            // Compositors update after all their text is set for this frame.
            _debugCompositor.Update(gameTime);
            _testInfo.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the game based on timing values in gameTime
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The scene is drawn first so the text blocks are drawn after it.
            Engine.Instance.BeginDraw(gameTime);
            Engine.Instance.EndDraw();

            _debugCompositor.Draw(gameTime);
            _testInfo.Draw(gameTime);

            base.Draw(gameTime);
        }
        #endregion

        #region IKeyMapProcessor Methods
        /// <summary>
        /// Implements the ProcessKeyMap of the IKeyMapProcessor interface.
        /// </summary>
        /// <param name="map">A KeyMap that is calling out to its <see cref="IKeyMapProcessor"/>.</param>
        public void ProcessKeyMap(KeyMap map)
        {
            // Acts only while the mapped keys are down.
            if (map.IsMapDown)
            {
                switch (map.Action)
                {
                    case TestActions.Exit:
                    {
                        Exit();
                        break;
                    }
                    case TestActions.ToggleFillMode:
                    {
                        // WasMapHeld skips frames where the key stays down, so one press changes
                        // the mode once.
                        if (!map.WasMapHeld)
                        {
                            // Cycles WireFrame to Solid to Point and back to WireFrame; any other
                            // mode is left unchanged.
                            if (Engine.Instance.FillMode == FillMode.WireFrame)
                                Engine.Instance.FillMode = FillMode.Solid;
                            else
                            {
                                if (Engine.Instance.FillMode == FillMode.Solid)
                                    Engine.Instance.FillMode = FillMode.Point;
                                else if (Engine.Instance.FillMode == FillMode.Point)
                                    Engine.Instance.FillMode = FillMode.WireFrame;
                            }
                        }

                        break;
                    }
                    case TestActions.ToggleTerrainOverlay:
                    {
                        if (!map.WasMapHeld)
                        {
                            // Flips the overlay's visibility once per press.
                            if (_wireframeComponent.Visible == true)
                                _wireframeComponent.Visible = false;
                            else
                                _wireframeComponent.Visible = true;
                        }

                        break;
                    }
                }
            }
        }
        #endregion
    }
}
