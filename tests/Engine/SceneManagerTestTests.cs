/*
 * Runs SceneManagerTest's TestGame end to end through GameRun and checks what it prints each
 * frame: debug text, camera position, sky angle, fill mode and primitive counts. Each run opens
 * with the cursor line at 400,300, followed by the test's own script of one input line per frame.
 * Helpers pull numbers out of frame text with regular expressions and parse them with the
 * invariant culture. Rendered terrain indices are read from Engine.Instance after the run ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using SceneManagerTest;
using Xunit;

namespace Firefly.Tests
{
    /// <summary>SceneManagerTest's TestGame, started as the README says: TestScene.xml in the working directory.</summary>
    public class SceneManagerTestTests
    {
        public SceneManagerTestTests()
        {
            // Set again for each test because xUnit creates a new instance per test, and the last
            // test moves the working directory to a temporary folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>The first line puts the cursor at the window's centre, where the game keeps it.</summary>
        private static List<string> Run(params string[] script)
        {
            return GameRun.Run(new TestGame(), new[] { "mouse=400,300" }.Concat(script));
        }

        private static int TerrainIndices()
        {
            // Sums the terrain's RenderedIndices as they stand on the engine after the run has
            // ended.
            return Engine.Instance.SceneManager.ActiveScene.ActiveZone.Terrain.RenderedIndices.Sum();
        }

        private static Vector3 CameraPosition(string frame)
        {
            // Captures X, Y and Z from the frame's camera text; a frame without it gives empty
            // groups, and float.Parse then throws.
            Match match = Regex.Match(frame, @"Camera Position: \{X:(\S+) Y:(\S+) Z:(\S+)\}");
            return new Vector3(Number(match.Groups[1].Value), Number(match.Groups[2].Value), Number(match.Groups[3].Value));
        }

        private static float Theta(string frame)
        {
            return Number(Regex.Match(frame, @"SkyDome Theta: (\S+)").Groups[1].Value);
        }

        private static float Number(string text)
        {
            // The invariant culture reads a dot as the decimal point, whatever culture the thread
            // has.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void StartDrawsTheSceneAndTheDebugText()
        {
            // Enough frames for the FPS text's first half-second window to close.
            List<string> frames = Run(GameRun.Repeat("", 20000).ToArray());
            int indices = TerrainIndices();

            // 20001 is the cursor line plus 20000 empty ones, one frame line each.
            Assert.Equal(20001, frames.Count);
            Assert.True(indices > 0);
            foreach (string frame in frames)
            {
                // Every frame draws more primitives than the terrain's triangles, indices / 3, so
                // more than the terrain is drawn.
                Assert.True(GameRun.Primitives(frame) > indices / 3);
                Assert.Contains("| Debug Information: | FPS: ", frame);
                Assert.Contains("| Camera Position: {X:512 Y:100 Z:512} | SkyDome Theta: 1.5 | Rendered Indices: " + indices + " |", frame);
                Assert.Contains("| Left[A] Right[D] Forward[W] Backward[S] | Toggle FillMode[F1] Hover[Space] Wireframe Overlay[RCtrl + O] |", frame);
            }
            Assert.True(Number(Regex.Match(frames.Last(), @"FPS: (\S+)").Groups[1].Value) > 0);
        }

        [Fact]
        public void KeysMoveAndHoverAndMouseTurnsTheCamera()
        {
            // Index 0 is the cursor frame, then one per script line. W moves toward -Z and S moves
            // back; A moves toward -X and D moves back. The mouse line alone does not move the
            // camera, but the next W leaves the Z axis, so the mouse turned it. Each Space frame
            // raises Y.
            Vector3[] positions = Run("W", "S", "A", "D", "mouse=440,300", "W", "Space", "Space").Select(CameraPosition).ToArray();

            Assert.True(positions[1].Z < positions[0].Z);
            Assert.Equal(positions[0], positions[2]);
            Assert.True(positions[3].X < positions[2].X);
            Assert.Equal(positions[0], positions[4]);
            Assert.Equal(positions[4], positions[5]);
            Assert.True(positions[6].X != positions[5].X && positions[6].Z < positions[5].Z);
            Assert.True(positions[8].Y > positions[7].Y && positions[7].Y > positions[6].Y);
        }

        [Fact]
        public void ScrollWheelTurnsTheSunAndWrapsTheAngle()
        {
            // theta[0] is the cursor frame; the wheel values are running totals, so they turn the
            // sun by 120, then 10000, then 120, and the last step takes the angle past 2π.
            float[] theta = Run("wheel=120", "wheel=10120", "wheel=10240").Select(Theta).ToArray();

            Assert.Equal(1.56f, theta[1], 3);
            Assert.Equal(6.56f, theta[2], 3);
            Assert.Equal(6.56f - MathHelper.TwoPi, theta[3], 3);
        }

        [Fact]
        public void F1CyclesFillModeControlOTogglesTheOverlayAndEscapeExits()
        {
            List<string> frames = Run("F1", "F1", "", "F1", "", "F1", "",
                                      "RightControl O", "RightControl O", "", "RightControl O", "", "Escape", "", "");
            int overlay = TerrainIndices() / 3;

            // The cursor frame and the 12 lines before Escape make 13 frames; Escape's own frame
            // is the 14th, and the two lines after it are never played.
            Assert.Equal(14, frames.Count);
            // F1 acts only on a press: the held F1 in frame 2 keeps Point, and the cycle runs
            // Solid, Point, WireFrame, Solid.
            Assert.Equal(new[] { "Solid", "Point", "Point", "Point", "WireFrame", "WireFrame", "Solid", "Solid" }, frames.Take(8).Select(GameRun.Fill));
            int[] primitives = frames.Skip(7).Select(GameRun.Primitives).ToArray();
            // Counted from frame 7, with fill back at Solid. The chord press in frame 8 adds one
            // terrain's triangles as the overlay, and holding the chord does not toggle it back.
            // The press in frame 11 removes it.
            Assert.Equal(new[] { 0, overlay, overlay, overlay, 0, 0, 0 }, primitives.Select(count => count - primitives[0]));
        }

        [Fact]
        public void SceneWhoseSkyLacksAnElementFailsToLoad()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Writes a copy of the scene with its CloudCover element removed into a fresh folder;
            // the working directory moves there so the game loads that copy.
            File.WriteAllText(Path.Combine(folder, "TestScene.xml"), Regex.Replace(File.ReadAllText("TestScene.xml"), "<CloudCover>.*</CloudCover>", string.Empty));
            Environment.CurrentDirectory = folder;

            // The load fails with a NullReferenceException that comes out of Run; the constructor
            // puts the working directory back for the next test.
            Assert.Throws<NullReferenceException>(() => Run(""));
        }
    }
}
