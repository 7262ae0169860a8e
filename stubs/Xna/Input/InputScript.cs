// Stand-in for XNA 3.1 input: the devices read a script instead of hardware. XNA_INPUT names a text
// file whose line N says what is held during frame N: Keys names, mouse=X,Y, wheel=N,
// LeftButton/RightButton/MiddleButton, and for player one's pad pad=<Buttons name>, lstick=X,Y,
// rstick=X,Y, ltrigger=V, rtrigger=V. After the last line the game is told to exit. Without
// XNA_INPUT nothing is held and the run ends after XNA_FRAMES frames (default 300).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    internal static class InputScript
    {
        private static string[] _lines;
        private static int _frames;
        private static int _frame;

        internal static readonly HashSet<Keys> Keys = new HashSet<Keys>();
        internal static readonly HashSet<string> MouseButtons = new HashSet<string>();
        internal static int MouseX, MouseY, Wheel;
        internal static bool PadConnected;
        internal static readonly HashSet<Buttons> PadButtons = new HashSet<Buttons>();
        internal static Vector2 LeftStick, RightStick;
        internal static float LeftTrigger, RightTrigger;

        internal static void Load()
        {
            string path = Environment.GetEnvironmentVariable("XNA_INPUT");
            string frames = Environment.GetEnvironmentVariable("XNA_FRAMES");
            _lines = string.IsNullOrEmpty(path) ? null : File.ReadAllLines(path);
            _frames = _lines != null ? _lines.Length : string.IsNullOrEmpty(frames) ? 300 : int.Parse(frames);
            _frame = 0;
            MouseX = MouseY = Wheel = 0;
        }

        /// <summary>Reads the next frame's line; false once the script is over.</summary>
        internal static bool NextFrame()
        {
            if (_frame >= _frames)
                return false;

            Keys.Clear();
            MouseButtons.Clear();
            PadButtons.Clear();
            PadConnected = false;
            LeftStick = RightStick = Vector2.Zero;
            LeftTrigger = RightTrigger = 0;

            string line = _lines != null ? _lines[_frame] : string.Empty;
            _frame++;
            foreach (string token in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                Read(token);
            return true;
        }

        private static void Read(string token)
        {
            int equals = token.IndexOf('=');
            if (equals < 0)
            {
                if (token == "LeftButton" || token == "RightButton" || token == "MiddleButton")
                    MouseButtons.Add(token);
                else
                    Keys.Add((Keys)Enum.Parse(typeof(Keys), token));
                return;
            }

            string name = token.Substring(0, equals), value = token.Substring(equals + 1);
            string[] parts = value.Split(',');
            switch (name)
            {
                case "mouse": MouseX = int.Parse(parts[0]); MouseY = int.Parse(parts[1]); return;
                case "wheel": Wheel = int.Parse(value); return;
            }

            PadConnected = true;
            switch (name)
            {
                case "pad": PadButtons.Add((Buttons)Enum.Parse(typeof(Buttons), value)); break;
                case "lstick": LeftStick = new Vector2(Number(parts[0]), Number(parts[1])); break;
                case "rstick": RightStick = new Vector2(Number(parts[0]), Number(parts[1])); break;
                case "ltrigger": LeftTrigger = Number(value); break;
                case "rtrigger": RightTrigger = Number(value); break;
                default: throw new FormatException("Unknown input token: " + token);
            }
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
