using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    }
}
