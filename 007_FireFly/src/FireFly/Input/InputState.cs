using Microsoft.Xna.Framework;

namespace FireFly.Input
{
    /// <summary>
    /// Identifies an input device.
    /// </summary>
    public enum InputDevice
    {
        /// <summary>
        /// Keyboard.
        /// </summary>
        Keyboard,

        /// <summary>
        /// Mouse.
        /// </summary>
        Mouse,

        /// <summary>
        /// GamePad.
        /// </summary>
        GamePad
    }

    /// <summary>
    /// Identifies a button on a gamepad.
    /// </summary>
    public enum GamePadButton
    {
        /// <summary>
        /// A-button.
        /// </summary>
        A,

        /// <summary>
        /// B-button.
        /// </summary>
        B,

        /// <summary>
        /// X-button.
        /// </summary>
        X,

        /// <summary>
        /// Y-button.
        /// </summary>
        Y,

        /// <summary>
        /// Left shoulder.
        /// </summary>
        LeftShoulder,

        /// <summary>
        /// Right shoulder.
        /// </summary>
        RightShoulder,

        /// <summary>
        /// Left stick in is pressed.
        /// </summary>
        LeftStick,

        /// <summary>
        /// Right stick is pressed.
        /// </summary>
        RightStick,

        /// <summary>
        /// Start button.
        /// </summary>
        Start,

        /// <summary>
        /// Back button.
        /// </summary>
        Back,

        /// <summary>
        /// Big button.
        /// </summary>
        BigButton
    }

    /// <summary>
    /// Identifies a button on the gamepad D-Pad.
    /// </summary>
    public enum GamePadDPadButton
    {
        /// <summary>
        /// Up button.
        /// </summary>
        Up,

        /// <summary>
        /// Down button.
        /// </summary>
        Down,

        /// <summary>
        /// Left button.
        /// </summary>
        Left,

        /// <summary>
        /// Right button.
        /// </summary>
        Right
    }

    /// <summary>
    /// Identifies a thumbstick on a gamepad.
    /// </summary>
    public enum GamePadThumbStick
    {
        /// <summary>
        /// Left thumbstick.
        /// </summary>
        Left,

        /// <summary>
        /// Right thumbstick.
        /// </summary>
        Right
    }

    /// <summary>
    /// Identifies a trigger on a gamepad.
    /// </summary>
    public enum GamePadTrigger
    {
        /// <summary>
        /// Left trigger.
        /// </summary>
        Left,

        /// <summary>
        /// Right trigger.
        /// </summary>
        Right
    }

    /// <summary>
    /// Identifies a mouse button.
    /// </summary>
    public enum MouseButton
    {
        /// <summary>
        /// Left Button.
        /// </summary>
        LeftButton,

        /// <summary>
        /// Middle Button.
        /// </summary>
        MiddleButton,

        /// <summary>
        /// Right Button.
        /// </summary>
        RightButton,

        /// <summary>
        /// X-Button 1.
        /// </summary>
        XButton1,

        /// <summary>
        /// X-Button 2.
        /// </summary>
        XButton2
    }
}
