using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FireFly.Cameras;
using Microsoft.Xna.Framework;
using Xunit;

namespace Firefly.Tests
{
    // Inside this namespace, before QuadTerrain's namespace of the same name.
    using QuadTerrain = FireFly.Components.TerrainComponent.QuadTerrain;

    /// <summary>Test's Game1, driven through the stand-in's input script.</summary>
    public class TerrainViewerTests
    {
        /// <summary>Game1, recording the camera and the sun after every update.</summary>
        class WatchedGame1 : Test.Game1
        {
            public readonly List<Vector3> Positions = new List<Vector3>();
            public readonly List<Vector3> Suns = new List<Vector3>();
            public readonly List<float> Heights = new List<float>();

            public Camera Camera { get { return GameRun.Field<Camera>(this, typeof(Test.Game1), "_camera"); } }
            public QuadTerrain Terrain { get { return GameRun.Field<QuadTerrain>(this, typeof(Test.Game1), "_quadTerrain"); } }

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                Positions.Add(Camera.Position);
                Heights.Add(Terrain.GetHeight(Camera.Position.X, Camera.Position.Z));
                Suns.Add(Terrain.Shader.SunlightDirection);
            }
        }

        // Turns the camera from looking straight down to yaw -3/4 pi (toward the middle of the
        // map) and pitch -0.3: the mouse is measured from the middle of the 1024x640 window.
        const string TurnToMap = "mouse=983,66";

        [Fact]
        public void StartsDrawingTerrainAndOverlay()
        {
            // Frames take about a millisecond here, and FPS is recomputed every half second.
            List<string> frames = GameRun.Run(new Test.Game1(), GameRun.Repeat("", 2500));

            Assert.Equal(2500, frames.Count);
            GameRun.AssertOverlay(frames, "3.50");
        }

        [Fact]
        public void TabCyclesFillModeOncePerPressAndEscapeExits()
        {
            List<string> frames = GameRun.Run(new Test.Game1(), new[] { "", "Tab", "Tab", "", "Tab", "", "Tab", "", "Escape", "", "" });

            Assert.Equal(new[] { "Solid", "Point", "Point", "Point", "WireFrame", "WireFrame", "Solid", "Solid", "Solid" },
                         frames.Select(GameRun.Fill));
        }

        [Fact]
        public void MinusAndPlusChangeLevelOfDetailPerFrame()
        {
            List<string> frames = GameRun.Run(new Test.Game1(),
                new[] { TurnToMap }.Concat(GameRun.Repeat("OemPlus", 5)).Concat(GameRun.Repeat("OemMinus", 150)));

            Assert.EndsWith("Level of Detail: 3.55", frames[5]);
            Assert.EndsWith("Level of Detail: 2.05", frames.Last());
            Assert.True(GameRun.Primitives(frames.Last()) < GameRun.Primitives(frames[5]));
        }

        [Fact]
        public void KeysMoveAndMouseTurnsTheCamera()
        {
            WatchedGame1 game = new WatchedGame1();
            List<string> frames = GameRun.Run(game,
                new[] { TurnToMap, "" }.Concat(GameRun.Repeat("W", 20)).Concat(GameRun.Repeat("D", 20))
                                       .Concat(GameRun.Repeat("S", 20)).Concat(GameRun.Repeat("A", 20)));

            Assert.Equal(-MathHelper.Pi * 0.75f, game.Camera.Yaw, 2);
            Assert.Equal(-0.3f, game.Camera.Pitch, 2);
            Vector3 start = game.Positions[1], forward = game.Positions[21], right = game.Positions[41], back = game.Positions[61], left = game.Positions[81];
            // Forward is toward +X and +Z; right of it is toward -X and +Z.
            Assert.True(forward.X > start.X + 20 && forward.Z > start.Z + 20);
            Assert.True(right.X < forward.X - 20 && right.Z > forward.Z + 20);
            Assert.True(back.X < right.X - 20 && back.Z < right.Z - 20);
            Assert.True(left.X > back.X + 20 && left.Z < back.Z - 20);
            Assert.NotEqual(GameRun.Primitives(frames[0]), GameRun.Primitives(frames[1]));
        }

        [Fact]
        public void CameraFallsUnlessShiftIsHeldAndStaysAboveTheHill()
        {
            // The same content with a hill for the height map.
            string content = Path.Combine(Path.GetTempPath(), "firefly-hill-content");
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(content, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content/hill.png"), Path.Combine(content, "hmap_10243.png"), true);

            WatchedGame1 game = new WatchedGame1();
            game.Content.RootDirectory = content;
            // Face the top of the hill looking up, climb with Shift held, hover, let go and fall,
            // then look ahead and walk up the hill.
            GameRun.Run(game, new[] { "mouse=983,-100" }.Concat(GameRun.Repeat("W LeftShift", 30))
                                  .Concat(GameRun.Repeat("LeftShift", 10)).Concat(GameRun.Repeat("", 30))
                                  .Concat(new[] { "mouse=512,446" }).Concat(GameRun.Repeat("W", 300)));

            for (int i = 0; i < game.Positions.Count; i++)
                Assert.True(game.Positions[i].Y >= game.Heights[i] + 25 - 0.01f);
            Assert.True(game.Positions[30].Y > game.Positions[0].Y + 20);
            Assert.Equal(game.Positions[30].Y, game.Positions[40].Y);
            Assert.True(game.Positions[70].Y < game.Positions[40].Y);
            Assert.True(game.Heights.Last() > game.Heights[72] + 30);
            Assert.Equal(game.Heights.Last() + 25, game.Positions.Last().Y);
        }

        [Fact]
        public void SunCirclesEveryFrame()
        {
            WatchedGame1 game = new WatchedGame1();
            GameRun.Run(game, GameRun.Repeat("", 20));

            for (int i = 1; i < game.Suns.Count; i++)
                Assert.NotEqual(game.Suns[i - 1], game.Suns[i]);
        }
    }
}
