/*
 * Tests the engine's scene manager, scene loading, water, terrain stitching, service container,
 * text compositors and input maps against a running engine. xUnit builds EngineFixture once for
 * the class, and it starts SceneManagerTest's TestGame, so Engine.Instance and its device, content
 * and services exist before any test body runs. Test parallelization is off for the assembly, so
 * tests that share that engine, Console.Out and the XNA_INPUT variable run one at a time. Scene
 * tests load variants of TestScene.xml made by string replacement. Input tests run a small
 * InputGame on a script of one line per frame and compare what a Recorder saw.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Firefly.Components.Cameras;
using Firefly.Compositors;
using Firefly.Entities.Skies;
using Firefly.Entities.Terrain.GeoMipMap;
using Firefly.Entities.Water;
using Firefly.Input;
using Firefly.SceneManagement;
using Firefly.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SceneManagerTest;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Firefly.Tests
{
    /// <summary>Starts the engine as SceneManagerTest does, so its content, device and services are there.</summary>
    public class EngineFixture
    {
        public EngineFixture()
        {
            // Relative paths such as TestScene.xml resolve against the working directory, so it is
            // set to the folder of the test binaries first.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The only script line puts the cursor at 400,300; after the run the tests read the
            // engine through Engine.Instance.
            GameRun.Run(new TestGame(), new[] { "mouse=400,300" });
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit build one EngineFixture before the first test here and share it
    /// with every test in the class.
    /// </summary>
    public class EngineTests : IClassFixture<EngineFixture>
    {
        /// <summary>
        /// The smallest scene content that gives a scene a camera: a free camera with pitch 0 at
        /// 1,2,3, which the first test reads back through ActiveCamera.Position.
        /// </summary>
        private const string FreeCamera = "<Component Type=\"ICamera\" SubType=\"Free\"><Pitch>0</Pitch><Position>1,2,3</Position></Component>";

        /// <summary>
        /// Wraps the content in a Scene element with the given ID, writes it to a new temporary
        /// file and returns that file's path.
        /// </summary>
        private static string SceneFile(string id, string content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<Scene ID=\"" + id + "\">" + content + "</Scene>");
            return path;
        }

        [Fact]
        public void SceneManagerLoadsTheFirstSceneAndEnablesOnlyTheActiveOne()
        {
            SceneManager manager = new SceneManager();
            manager.Add(SceneFile("A", FreeCamera));
            manager.Add(SceneFile("B", FreeCamera));

            // Adding the first scene makes it active at index 0 and enabled, and the manager's
            // ActiveCamera comes from it; the second scene stays disabled.
            Assert.Equal(0, manager.ActiveSceneIndex);
            Assert.Equal("A", manager.ActiveScene.ID);
            Assert.True(manager[0].Enabled);
            Assert.False(manager[1].Enabled);
            Assert.Equal(new Vector3(1, 2, 3), manager.ActiveCamera.Position);
            Assert.True(manager.Contains("B"));
            Assert.False(manager.Contains("C"));

            // Setting the index enables and shows scene 1 and turns scene 0 off; Select treats the
            // manager as a sequence of scenes.
            manager.ActiveSceneIndex = 1;
            Assert.Equal(new[] { false, true }, manager.Select(scene => scene.Enabled && scene.Visible));

            manager.Unload("A");
            Assert.False(manager[0].Enabled || manager[0].Visible);
            Assert.True(manager[1].Enabled);
            // The unloaded scene still answers as manager[0], so the manager still holds two
            // entries and index 2 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.ActiveSceneIndex = 2);

            manager.Unload("B");
            // Unloading the active scene leaves none active, shown as index -1.
            Assert.Equal(-1, manager.ActiveSceneIndex);
            Assert.False(manager[1].Enabled || manager[1].Visible);

            // The list tells where a scene went in, and that a clear removed everything.
            List<NotifyCollectionChangedEventArgs> changes = new List<NotifyCollectionChangedEventArgs>();
            // The handler is added only now, so changes holds just the insert and the clear.
            manager.CollectionChanged += (sender, e) => changes.Add(e);
            manager.Insert(1, new Scene(manager, SceneFile("C", FreeCamera)));
            manager.Clear();
            Assert.Equal(1, changes[0].NewStartingIndex);
            Assert.Equal(NotifyCollectionChangedAction.Reset, changes[1].Action);
        }

        [Fact]
        public void SceneLoadsCameraSkyAndZoneFromItsFile()
        {
            string file = Path.GetTempFileName();
            // Renames the scene to Loaded, swaps the ExtendedSkyDome type for SkyDome, and sets
            // pitch 0.5 and DiffuseScale 1.5, so the asserts can tell values read from the file
            // from ones already in it.
            File.WriteAllText(file, File.ReadAllText("TestScene.xml").Replace("\"TestScene\"", "\"Loaded\"").Replace("\"ExtendedSkyDome\"", "\"SkyDome\"")
                                        .Replace("<Pitch>0</Pitch>", "<Pitch>0.5</Pitch>").Replace("<DiffuseScale>1<", "<DiffuseScale>1.5<"));
            Scene scene = new Scene(Engine.Instance.SceneManager, file);
            // The file's numbers have a dot for decimals, also where the culture takes a comma.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                scene.Load();
            }
            finally
            {
                // Restored in finally, so a failed load does not leave the later tests, which run
                // on this thread, under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            CameraBase camera = (CameraBase)scene.ActiveCamera;
            // The camera's matrices are compared only after one update; with zero elapsed time the
            // position stays at the file's 512,100,512.
            camera.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero));

            Assert.Equal("Loaded", scene.ID);
            Assert.Equal(new Vector3(512, 100, 512), camera.Position);
            Assert.Equal(0.5f, camera.Pitch);
            Assert.Equal(camera.View * camera.Projection, camera.WorldViewProjection);
            Assert.Equal(1.5f, ((SkyDome)scene.Sky).Theta);
            Assert.Equal(1.5f, ((GeoMipMap)scene.ActiveZone.Terrain).Properties.DiffuseScale);
            // The terrain width comes from the heightmap the file names; the stitching test below
            // swaps that heightmap for Hill.
            Assert.Equal(257, scene.ActiveZone.Terrain.Width);
            Assert.NotNull(((Zone)scene.ActiveZone).Water);
        }

        [Fact]
        public void WaterDrawsTheRefractionMapItIsGiven()
        {
            string file = Path.GetTempFileName();
            // Only the sky type changes, so the file's zone keeps its water.
            File.WriteAllText(file, File.ReadAllText("TestScene.xml").Replace("\"ExtendedSkyDome\"", "\"SkyDome\""));
            Scene scene = new Scene(Engine.Instance.SceneManager, file);
            scene.Load();
            BasicWater water = (BasicWater)((Zone)scene.ActiveZone).Water;
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
            scene.ActiveCamera.Update(time);

            // An 8 by 8 Color target with one mip level and no multisampling; its size does not
            // matter to the assert.
            RenderTarget2D supplied = new RenderTarget2D(Engine.Instance.GraphicsDevice, 8, 8, 1, SurfaceFormat.Color, MultiSampleType.None, 0);
            // With SuppliedRefractionMap set, the assert checks that after a draw the shader holds
            // this target's texture.
            water.SuppliedRefractionMap = true;
            water.RefractionMap = supplied;
            water.Update(time);
            water.Draw(time);
            Assert.Same(supplied.GetTexture(), water.Shader.RefractionMap);

            // A second Dispose of its shader does nothing, and water that is wider than long is
            // built too.
            water.Shader.Dispose();
            water.Shader.Dispose();
            // Width 3 is larger than Height 2; this passes as long as the constructor does not
            // throw.
            new BasicWater(new BasicWaterProperties { Width = 3, Height = 2, CellSpacing = 10 });
        }

        [Fact]
        public void SceneBindsTheInputItsEntitiesCarry()
        {
            string file = Path.GetTempFileName();
            // Adds an InputBindings element holding one MouseScrollWheelMap binding right after
            // the file's Phi element.
            File.WriteAllText(file, File.ReadAllText("TestScene.xml").Replace("<Phi>0</Phi>", "<Phi>0</Phi><InputBindings><Binding Type=\"MouseScrollWheelMap\" /></InputBindings>"));
            Scene scene = new Scene(Engine.Instance.SceneManager, file);
            // Hands the scene the running game's instance method named EntityParser as its
            // EntityParser delegate, looked up by name on Engine.Instance.Game.
            scene.EntityParser = (EntityParser)Delegate.CreateDelegate(typeof(EntityParser), Engine.Instance.Game, "EntityParser");
            scene.Load();

            // Plays two frames on the engine's own input manager and adds no maps of its own; the
            // wheel value rises to 120 in the second frame, and the scene's binding is what turns
            // the sky.
            Record((input, recorder) => { }, Engine.Instance.InputManager, "", "wheel=120");
            // Checked to three places: the sky's Theta starts at 1.5, and a wheel move of 120
            // brings it to 1.56.
            Assert.Equal(1.56f, ((SkyDome)scene.Sky).Theta, 3);
        }

        [Fact]
        public void TerrainStitchesTheEdgeThatFacesACoarserPatch()
        {
            string file = Path.GetTempFileName();
            // Swaps in the Hill heightmap with 65-vertex patches read from 257-vertex blocks, and
            // moves the camera to 2048,1750,2048, high over the terrain's middle, so patches at
            // several depths are drawn.
            File.WriteAllText(file, File.ReadAllText("TestScene.xml").Replace("\"ExtendedSkyDome\"", "\"SkyDome\"").Replace("Flat257", "Hill")
                                        .Replace("<PatchSize>17", "<PatchSize>65").Replace("<VertexBufferSize>65", "<VertexBufferSize>257").Replace("512,100,512", "2048,1750,2048"));
            Scene scene = new Scene(Engine.Instance.SceneManager, file);
            scene.Load();
            GeoMipMap terrain = (GeoMipMap)scene.ActiveZone.Terrain;
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
            // Straight down on the middle of the 1025-pixel hill: the finest patches lie below and
            // coarser ones ring them in view.
            ((CameraBase)scene.ActiveCamera).Pitch = -1.57f;
            scene.ActiveCamera.Update(time);
            terrain.Update(time);

            // TerrainNode's variants by the side they stitch: Up is its far row, Down its near row.
            int[][] variants = { new[] { 1, 5, 8 }, new[] { 3, 6, 7 }, new[] { 4, 7, 8 }, new[] { 2, 5, 6 } };
            // The test treats each listed node as a square of ScaleFactor - 1 cells starting at
            // Position.
            List<TerrainNode> drawn = terrain.SortedNodeList.Cast<TerrainNode>().ToList();
            int[] seams = new int[4];
            foreach (TerrainNode node in drawn)
            {
                int size = node.ScaleFactor - 1;
                // One probe point one cell beyond each side, in the order of variants: row size+1
                // past the far row, row -1 before the near row, column -1 to the left, column
                // size+1 to the right. For a 65-vertex patch at 0,0, size is 64 and the far probe
                // is 0,65.
                Vector2[] across = { new Vector2(0, size + 1), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(size + 1, 0) };
                for (int side = 0; side < 4; side++)
                {
                    Vector2 point = node.Position + across[side];
                    // A neighbour counts as coarser when its Depth is smaller and the probe lies
                    // inside its half-open square of cells. A patch at 0,64 with ScaleFactor 129
                    // covers rows 64 to 191 and columns 0 to 127, so it contains 0,65.
                    if (drawn.Any(other => other.Depth < node.Depth && point.X >= other.Position.X && point.X < other.Position.X + other.ScaleFactor - 1
                                           && point.Y >= other.Position.Y && point.Y < other.Position.Y + other.ScaleFactor - 1))
                    {
                        // Only then must the node's StitchingVersion be one of the variants that
                        // stitch that side.
                        Assert.Contains(node.StitchingVersion, variants[side]);
                        seams[side]++;
                    }
                }
            }
            // At least one Up and one Down seam must turn up, so this view has to produce coarser
            // neighbours on those sides before the checks above can mean anything.
            Assert.True(seams[0] > 0 && seams[1] > 0);

            // The triangles of every variant of a patch that reads its own 257-vertex block add up
            // to the patch's area: no cell is left out, the far row included, or drawn twice.
            foreach (TerrainNode node in terrain.NodeList.Cast<TerrainNode>().Where(n => n.ScaleFactor <= 257))
                GameRun.AssertVariantsCoverThePatch(node.Indices, node.ScaleFactor - 1, 257, node.Position);
        }

        [Fact]
        public void SceneWithoutACameraHasNoActiveCamera()
        {
            // A zone with no content and no camera component, under its own SceneManager, so the
            // engine's scenes are left as they are.
            Scene scene = new Scene(new SceneManager(), SceneFile("Empty", "<Zones><Zone /></Zones>"));
            scene.Load();

            // Reading ActiveCamera throws NoCameraDefinedException when the scene defines no
            // camera; it does not return null.
            Assert.Throws<NoCameraDefinedException>(() => scene.ActiveCamera);
            // A zone without a terrain has no water either, and updates and draws nothing.
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
            scene.ActiveZone.Update(time);
            scene.ActiveZone.Draw(time);
        }

        [Fact]
        public void ServiceContainerRefusesASecondProviderOfOneType()
        {
            ServiceContainer services = new ServiceContainer();
            // The first provider goes in through the generic AddService and the second through the
            // Type overload, so both overloads are checked against one registry.
            services.AddService<string>("first");

            // Assert.Throws<Exception> passes only when exactly Exception is thrown, not a
            // subclass of it.
            Assert.Throws<Exception>(() => services.AddService(typeof(string), "second"));
            // The refused add leaves the first provider in place.
            Assert.Equal("first", services.GetService<string>());
        }

        [Fact]
        public void TextCompositorCollectionPlacesItsCompositorsLineUnderLine()
        {
            // Origin 20,10, white text and a null font argument; the 4 appears in the asserts as
            // the extra gap below the first line.
            TextCompositorCollection collection = new TextCompositorCollection(new Vector2(20, 10), Color.White, null, 4, 1.0f, 0.0f);
            TextCompositor first = new TextCompositor(), second = new TextCompositor();
            // This compositor has its own position and color, unlike the two made with defaults.
            TextCompositor placed = new TextCompositor(new Vector2(5, 5), Color.Gold, null, 1.0f, 0.0f);
            collection.RegisterCompositor(first);
            collection.RegisterCompositor(second);
            collection.RegisterCompositor(placed);

            // The line height is measured with the collection's font, so the expected values hold
            // at any font size.
            float line = collection.SpriteFont.MeasureString("M").Y;
            // first sits one line plus 4 below the origin and second one line further down; with a
            // 16-pixel line they land at y = 30 and 46.
            Assert.Equal(new Vector2(20, 10 + line + 4), first.Position);
            Assert.Equal(new Vector2(20, 10 + 2 * line + 4), second.Position);
            Assert.Equal(new Vector2(5, 5), placed.Position);
            // The placed compositor keeps its own position but takes the collection's white in
            // place of Gold.
            Assert.Equal(Color.White, placed.FontColor);
        }

        #region Input

        /// <summary>Records what each map showed when it called its processor.</summary>
        private class Recorder : IKeyMapProcessor, IMouseAxisMapProcessor, IMouseScrollWheelMapProcessor, IGamePadButtonMapProcessor
        {
            /// <summary>
            /// One entry per processor call, prefixed with the frame number InputGame set before
            /// the update that made it.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// InputGame.Update raises this before each input update, so the first update is frame
            /// 1.
            /// </summary>
            public int Frame;

            public void ProcessKeyMap(KeyMap map)
            {
                // down is IsMapDown and held is WasMapHeld; the key tests read press, hold and
                // release from these two flags.
                Calls.Add(Frame + " " + map.Action + " down=" + map.IsMapDown + " held=" + map.WasMapHeld);
            }

            public void ProcessAxisMap(MouseAxisMap map)
            {
                Calls.Add(Frame + " axis " + map.PositionDelta);
            }

            public void ProcessScrollMap(MouseScrollWheelMap map)
            {
                Calls.Add(Frame + " wheel " + map.ScrollDelta);
            }

            public void ProcessButtonMap(GamePadButtonMap map)
            {
                Calls.Add(Frame + " pad down=" + map.IsMapDown + " held=" + map.WasMapHeld);
            }
        }

        /// <summary>Updates an input manager once a frame, with the maps the test gives it.</summary>
        private class InputGame : Game
        {
            /// <summary>
            /// Called once from Initialize to set up the maps on the input manager, with the
            /// recorder as their processor.
            /// </summary>
            private readonly Action<InputManager, Recorder> _map;
            /// <summary>
            /// Null until Initialize when the caller passes none; Initialize then creates a new
            /// InputManager.
            /// </summary>
            private InputManager _input;
            public readonly Recorder Recorder = new Recorder();

            public InputGame(Action<InputManager, Recorder> map, InputManager input)
            {
                _map = map;
                _input = input;
                // The constructor creates a GraphicsDeviceManager for this game, which an XNA Game
                // needs before Run.
                new GraphicsDeviceManager(this);
            }

            protected override void Initialize()
            {
                _input = _input ?? new InputManager();
                // The maps are in place before base.Initialize and before the first Update.
                _map(_input, Recorder);
                base.Initialize();
            }

            protected override void Update(GameTime gameTime)
            {
                Recorder.Frame++;
                // base.Update is not called, so each frame updates only this input manager.
                _input.Update(gameTime);
            }
        }

        private static List<string> Record(Action<InputManager, Recorder> map, params string[] script)
        {
            // Passing null input makes InputGame create its own InputManager.
            return Record(map, null, script);
        }

        /// <summary>Runs the script on the given input manager, or on a new one when it is null.</summary>
        private static List<string> Record(Action<InputManager, Recorder> map, InputManager input, params string[] script)
        {
            InputGame game = new InputGame(map, input);
            // GameRun.Run plays one script line per frame; its frame lines are discarded here and
            // only the recorder's calls are returned.
            GameRun.Run(game, script);
            return game.Recorder.Calls;
        }

        [Fact]
        public void KeyMapCallsItsProcessorOnPressHoldAndRelease()
        {
            List<string> calls = Record((input, recorder) => input.MapKey(new[] { Keys.K }, recorder, "K"), "", "K", "K", "", "");

            // Frames 1 and 5 have no key change and make no call; frame 2 is the press, 3 the hold
            // and 4 the release.
            Assert.Equal(new[] { "2 K down=True held=False", "3 K down=True held=True", "4 K down=False held=False" }, calls);
        }

        [Fact]
        public void KeyChordActsOnlyWhenAllItsKeysAreDown()
        {
            List<string> calls = Record((input, recorder) => input.MapKey(new[] { Keys.RightControl, Keys.O }, recorder, "Chord"),
                                        "O", "", "RightControl", "RightControl O", "O", "");

            // O alone in frame 1 and RightControl alone in frame 3 make no call. The chord presses
            // in frame 4 and releases in frame 5, when RightControl lets go while O is still down.
            // Frame 6 makes no second release.
            Assert.Equal(new[] { "4 Chord down=True held=False", "5 Chord down=False held=False" }, calls);
        }

        [Fact]
        public void MouseMapsReportMovementAndScrolling()
        {
            List<string> calls = Record((input, recorder) => { input.MapMouseAxis(recorder); input.MapMouseScrollWheel(recorder); },
                                        "mouse=10,10", "mouse=15,12", "", "wheel=120", "wheel=120");

            // The first move is measured from 0,0 and the second is 15-10, 12-10. Frame 3 does not
            // move, and frame 5 repeats the wheel value 120, so the delta is 0; neither frame
            // makes a call.
            Assert.Equal(new[] { "1 axis {X:10 Y:10}", "2 axis {X:5 Y:2}", "4 wheel 120" }, calls);

            // A mouse made with the cursor away from the origin measures its first move from there.
            Mouse.SetPosition(30, 40);
            // This manager is built after SetPosition and before the game runs, so its starting
            // point is 30,40, and a script that stays there gives no axis call.
            Assert.Empty(Record((input, recorder) => input.MapMouseAxis(recorder), new InputManager(), "mouse=30,40"));
        }

        [Fact]
        public void GamePadButtonMapCallsItsProcessor()
        {
            // Kept in a variable so its pad state can be read after the run.
            InputManager manager = new InputManager();
            // Frame 1's B is not mapped; A is pressed in frame 2, held in 3 and released in 4,
            // when B comes back.
            List<string> calls = Record((input, recorder) => input.MapGamePadButton(PlayerIndex.One, new[] { GamePadButton.A }, recorder),
                                        manager, "pad=B", "pad=A", "pad=A", "pad=B");

            Assert.Equal(new[] { "2 pad down=True held=False", "3 pad down=True held=True", "4 pad down=False held=False" }, calls);
            // After its update the pad still compares the last two frames.
            Assert.True(manager.GamePadOne.WasButtonReleased(GamePadButton.A));
        }

        #endregion
    }
}
