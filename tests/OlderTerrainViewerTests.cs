/*
 * Drives QuadTerrain.Game1 through GameRun.Run, which plays one script line of mouse position and
 * keys per frame and returns one text per frame. The tests check the fill mode, the overlay and
 * the level-of-detail text read from those frames. WatchedGame1 records the camera after each base
 * Update, so entry i of its lists follows the update driven by script line i. The movement and
 * fall tests index these lists by how many script lines came before.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Firefly.Tests
{
    /// <summary>QuadTerrain's Game1, driven through the stand-in's input script.</summary>
    public class OlderTerrainViewerTests
    {
        /// <summary>Game1, recording its camera after every update.</summary>
        class WatchedGame1 : QuadTerrain.Game1
        {
            /// <summary>
            /// Camera position, yaw and pitch, and the ground height under the camera, one entry
            /// per update, all in step.
            /// </summary>
            public readonly List<Vector3> Positions = new List<Vector3>();
            public readonly List<Vector2> YawPitch = new List<Vector2>();
            public readonly List<float> Heights = new List<float>();

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                // The private camera field is looked up on Game1, the type that declares it, not
                // on this subclass.
                QuadTerrain.Camera camera = GameRun.Field<QuadTerrain.Camera>(this, typeof(QuadTerrain.Game1), "cCamera");
                Positions.Add(camera.cameraPosition);
                YawPitch.Add(new Vector2(camera.Yaw, camera.Pitch));
                // Ground height at the camera's X and Z, so the fall test can compare the camera's
                // Y with the ground.
                Heights.Add(_quadTerrain.GetHeight(camera.cameraPosition.X, camera.cameraPosition.Z));
            }
        }

        // The mouse is measured from (320, 240), where the game puts it back every frame.
        const string Still = "mouse=320,240";

        [Fact]
        public void StartsInWireFrameWithOverlay()
        {
            QuadTerrain.Game1 game = new QuadTerrain.Game1();
            // Still holds the mouse at the centre for the first frame; the 2500 empty frames give
            // the overlay time to show.
            List<string> frames = GameRun.Run(game, new[] { Still }.Concat(GameRun.Repeat("", 2500)));

            // The game starts in WireFrame.
            Assert.Equal("WireFrame", GameRun.Fill(frames[0]));
            GameRun.AssertOverlay(frames, "3.50");
            // The projection has the 1024x640 back buffer's aspect ratio.
            Assert.Equal(1.6f, GameRun.Field<QuadTerrain.Camera>(game, typeof(QuadTerrain.Game1), "cCamera").aspectRatio);
        }

        [Fact]
        public void MouseTurnsAndKeysMoveTheCamera()
        {
            WatchedGame1 game = new WatchedGame1();
            // With 0.005 rad per pixel, 100 px right of centre gives yaw -0.5. 640 px up would
            // take pitch from -π/2 to about 1.63, and 314 px down from there leaves about 0.0008.
            // Ten frames each of W, D, S and A follow.
            GameRun.Run(game, new[] { Still, "mouse=420,240", "mouse=320,-400", "mouse=320,554" }
                .Concat(GameRun.Repeat("W", 10)).Concat(GameRun.Repeat("D", 10)).Concat(GameRun.Repeat("S", 10)).Concat(GameRun.Repeat("A", 10)));

            // Before any mouse movement the camera looks straight down.
            Assert.Equal(-MathHelper.PiOver2, game.YawPitch[0].Y, 4);
            Assert.Equal(-0.5f, game.YawPitch[1].X, 4);
            // -π/2 + 640 × 0.005 ≈ 1.63, yet pitch reads π/2, so the upward turn stops at π/2.
            Assert.Equal(MathHelper.PiOver2, game.YawPitch[2].Y, 4);
            // π/2 - 314 × 0.005 ≈ 0.0008, so pitch is level to two places.
            Assert.Equal(0f, game.YawPitch[3].Y, 2);
            // Yaw -0.5 faces +X and -Z; right of it is +X and +Z.
            Vector3 start = game.Positions[3], forward = game.Positions[13], right = game.Positions[23], back = game.Positions[33], left = game.Positions[43];
            // Each snapshot follows ten frames of one key, so every check compares the position
            // before and after that key.
            Assert.True(forward.X > start.X && forward.Z < start.Z);
            Assert.True(right.X > forward.X && right.Z > forward.Z);
            Assert.True(back.X < right.X && back.Z > right.Z);
            Assert.True(left.X < back.X && left.Z < back.Z);
        }

        [Fact]
        public void CameraFallsToTheGroundUnlessSpaceIsHeld()
        {
            // Index 0 is the first frame, index 1 follows the look-up, 41 follows 40 frames of W
            // Space, 51 follows 10 of Space, and 91 follows 40 with no keys.
            WatchedGame1 game = new WatchedGame1();
            // Look up and fly up with Space held, hover, then let go.
            GameRun.Run(game, new[] { Still, "mouse=320,-100" }.Concat(GameRun.Repeat("W Space", 40))
                                  .Concat(GameRun.Repeat("Space", 10)).Concat(GameRun.Repeat("", 40)));

            // The camera never goes below 2 units above the ground.
            for (int i = 0; i < game.Positions.Count; i++)
                Assert.True(game.Positions[i].Y >= game.Heights[i] + 2);
            // On the first frame the camera sits exactly 2 units above the ground.
            Assert.Equal(game.Heights[0] + 2, game.Positions[0].Y);
            Assert.True(game.Positions[41].Y > game.Positions[1].Y);
            // Space alone keeps the height from falling.
            Assert.Equal(game.Positions[41].Y, game.Positions[51].Y);
            Assert.True(game.Positions[91].Y < game.Positions[51].Y);
        }

        [Fact]
        public void QAndEChangeLevelOfDetailPerFrame()
        {
            List<string> frames = GameRun.Run(new QuadTerrain.Game1(),
                new[] { Still }.Concat(GameRun.Repeat("Q", 5)).Concat(GameRun.Repeat("", 2)).Concat(GameRun.Repeat("E", 12)));

            // Each frame with Q held lowers the level by 0.01: 3.50 - 5 × 0.01 = 3.45.
            Assert.EndsWith("Level of Detail: 3.45", frames[5]);
            Assert.EndsWith("Level of Detail: 3.45", frames[7]);
            // Twelve frames of E raise it 0.01 each: 3.45 + 0.12 = 3.57.
            Assert.EndsWith("Level of Detail: 3.57", frames.Last());
        }

        [Fact]
        public void TabCyclesFillModeAndEscapeOrPadBackExits()
        {
            // Two Tab lines in a row give one change, so a held Tab counts once. Fill mode cycles
            // WireFrame, Point, Solid. The ten lines give eight frames, so the Escape frame is the
            // last one recorded.
            List<string> frames = GameRun.Run(new QuadTerrain.Game1(), new[] { Still, "Tab", "Tab", "", "Tab", "", "Tab", "Escape", "", "" });
            Assert.Equal(new[] { "WireFrame", "Point", "Point", "Point", "Solid", "Solid", "WireFrame", "WireFrame" },
                         frames.Select(GameRun.Fill));

            // pad=Back on the third line likewise leaves three frames.
            Assert.Equal(3, GameRun.Run(new QuadTerrain.Game1(), new[] { Still, "", "pad=Back", "", "" }).Count);
        }
    }
}
