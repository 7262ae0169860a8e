// Stand-in for XNA 3.1: the keyboard, mouse and game pad of Microsoft.Xna.Framework.Input, read from
// the input script.
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return new KeyboardState(InputScript.Keys.ToArray());
        }
    }

    public struct KeyboardState
    {
        private readonly Keys[] _pressed;

        internal KeyboardState(Keys[] pressed)
        {
            _pressed = pressed;
        }

        public Keys[] GetPressedKeys() { return _pressed ?? new Keys[0]; }
        public bool IsKeyDown(Keys key) { return GetPressedKeys().Contains(key); }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Mouse
    {
        public static MouseState GetState()
        {
            // Each call builds the state from the script's current line, so every call within one
            // frame agrees; XNA samples the hardware.
            return new MouseState
            {
                X = InputScript.MouseX,
                Y = InputScript.MouseY,
                ScrollWheelValue = InputScript.Wheel,
                LeftButton = Button("LeftButton"),
                RightButton = Button("RightButton"),
                MiddleButton = Button("MiddleButton")
            };
        }

        /// <summary>The mouse stays where it is put until the script moves it.</summary>
        public static void SetPosition(int x, int y)
        {
            InputScript.MouseX = x;
            InputScript.MouseY = y;
        }

        private static ButtonState Button(string name)
        {
            return InputScript.MouseButtons.Contains(name) ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct MouseState
    {
        public int X { get; internal set; }
        public int Y { get; internal set; }
        public int ScrollWheelValue { get; internal set; }
        public ButtonState LeftButton { get; internal set; }
        public ButtonState MiddleButton { get; internal set; }
        public ButtonState RightButton { get; internal set; }
        /// <summary>
        /// The extra buttons always read Released; the script has no token for them.
        /// </summary>
        public ButtonState XButton1 { get { return ButtonState.Released; } }
        public ButtonState XButton2 { get { return ButtonState.Released; } }
    }

    /// <summary>Only player one's pad is scripted; the others read as disconnected.</summary>
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Player one's pad also reads as a default, all-released state on a line with no pad,
            // stick or trigger token.
            if (playerIndex != PlayerIndex.One || !InputScript.PadConnected)
                return new GamePadState();
            return new GamePadState
            {
                Buttons = new GamePadButtons(InputScript.PadButtons.ToArray()),
                DPad = new GamePadDPad(InputScript.PadButtons.ToArray()),
                ThumbSticks = new GamePadThumbSticks { Left = InputScript.LeftStick, Right = InputScript.RightStick },
                Triggers = new GamePadTriggers { Left = InputScript.LeftTrigger, Right = InputScript.RightTrigger }
            };
        }

        internal static ButtonState Button(Buttons[] pressed, Buttons button)
        {
            // A default GamePadButtons or GamePadDPad has a null array and reads every button as
            // Released.
            return pressed != null && pressed.Contains(button) ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons { get; internal set; }
        public GamePadDPad DPad { get; internal set; }
        public GamePadThumbSticks ThumbSticks { get; internal set; }
        public GamePadTriggers Triggers { get; internal set; }
    }

    public struct GamePadButtons
    {
        private readonly Buttons[] _pressed;

        internal GamePadButtons(Buttons[] pressed)
        {
            _pressed = pressed;
        }

        public ButtonState A { get { return GamePad.Button(_pressed, Input.Buttons.A); } }
        public ButtonState B { get { return GamePad.Button(_pressed, Input.Buttons.B); } }
        public ButtonState X { get { return GamePad.Button(_pressed, Input.Buttons.X); } }
        public ButtonState Y { get { return GamePad.Button(_pressed, Input.Buttons.Y); } }
        public ButtonState Back { get { return GamePad.Button(_pressed, Input.Buttons.Back); } }
        public ButtonState Start { get { return GamePad.Button(_pressed, Input.Buttons.Start); } }
        public ButtonState BigButton { get { return GamePad.Button(_pressed, Input.Buttons.BigButton); } }
        public ButtonState LeftShoulder { get { return GamePad.Button(_pressed, Input.Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return GamePad.Button(_pressed, Input.Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return GamePad.Button(_pressed, Input.Buttons.LeftStick); } }
        public ButtonState RightStick { get { return GamePad.Button(_pressed, Input.Buttons.RightStick); } }
    }

    public struct GamePadDPad
    {
        private readonly Buttons[] _pressed;

        internal GamePadDPad(Buttons[] pressed)
        {
            _pressed = pressed;
        }

        public ButtonState Up { get { return GamePad.Button(_pressed, Buttons.DPadUp); } }
        public ButtonState Down { get { return GamePad.Button(_pressed, Buttons.DPadDown); } }
        public ButtonState Left { get { return GamePad.Button(_pressed, Buttons.DPadLeft); } }
        public ButtonState Right { get { return GamePad.Button(_pressed, Buttons.DPadRight); } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
        public Vector2 Right { get; internal set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; internal set; }
        public float Right { get; internal set; }
    }
}
