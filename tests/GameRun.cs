using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Globalization;
using Xunit;
using Microsoft.Xna.Framework;

namespace Firefly.Tests
{
    /// <summary>Runs a program's game on an input script and collects the frame lines it prints.</summary>
    static class GameRun
    {
        public static List<string> Run(Game game, IEnumerable<string> script)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, script.ToArray());
            Environment.SetEnvironmentVariable("XNA_INPUT", path);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using (game)
                    game.Run();
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("XNA_INPUT", null);
                File.Delete(path);
            }
            return output.ToString().Split('\n').Where(line => line.StartsWith("frame ")).ToList();
        }

        public static IEnumerable<string> Repeat(string line, int count)
        {
            return Enumerable.Repeat(line, count);
        }

        /// <summary>A private field of the game, looked up on the program's own class.</summary>
        public static T Field<T>(object game, Type declaringType, string name)
        {
            return (T)declaringType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        public static int Primitives(string frameLine)
        {
            string count = frameLine.Split(' ').First(part => part.StartsWith("primitives="));
            return int.Parse(count.Substring("primitives=".Length));
        }

        public static string Fill(string frameLine)
        {
            return frameLine.Split(' ').First(part => part.StartsWith("fill=")).Substring("fill=".Length);
        }
    
        /// <summary>
        /// Every frame drew primitives and the overlay: the heading, FPS, the rendered primitives
        /// and the level of detail; by the last frame FPS has been computed.
        /// </summary>
        public static void AssertOverlay(List<string> frames, string levelOfDetail)
        {
            foreach (string frame in frames)
            {
                int primitives = Primitives(frame);
                Assert.True(primitives > 0);
                Assert.Contains("| Debug Information: | FPS: ", frame);
                Assert.Contains("| Rendered Primitives: " + primitives + " |", frame);
                Assert.EndsWith("| Level of Detail: " + levelOfDetail, frame);
            }
            string fps = frames.Last().Split('|')[2].Trim().Substring("FPS: ".Length);
            Assert.True(double.Parse(fps, CultureInfo.InvariantCulture) > 0);
        }

        /// <summary>
        /// Asserts that the triangles of every stitching variant of a terrain patch, whose
        /// indices run along rows of rowLength vertices, add up to the patch's side squared.
        /// </summary>
        public static void AssertVariantsCoverThePatch(int[][] variants, int side, int rowLength, object patch)
        {
            for (int variant = 0; variant < variants.Length; variant++)
            {
                int[] indices = variants[variant];
                double area = 0;
                for (int t = 0; t < indices.Length; t += 3)
                {
                    int a = indices[t], b = indices[t + 1], c = indices[t + 2];
                    area += Math.Abs((b % rowLength - a % rowLength) * (c / rowLength - a / rowLength) - (c % rowLength - a % rowLength) * (b / rowLength - a / rowLength)) / 2.0;
                }
                Assert.True(side * side == area, patch + " variant " + variant + ": " + area);
            }
        }
    }
}
