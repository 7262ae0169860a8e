namespace Firefly.Input
{
    /// <summary>
    /// Enumerates the possible types of input devices
    /// </summary>
    public enum HIDType
    {
        /// <summary>
        /// Default numbering gives Keyboard 0, Mouse 1, GamePad 2.
        /// </summary>
        Keyboard,
        Mouse,
        GamePad
    }
}
