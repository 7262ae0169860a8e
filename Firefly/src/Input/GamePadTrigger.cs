namespace Firefly.Input
{
    /// <summary>
    /// Handles when a trigger is pressed or released on the gamepad
    /// </summary>
    public delegate void GamePadTriggerEventHandler(GamePadTriggerMap map);

    /// <summary>
    /// Enumerates the triggers on the gamepad
    /// </summary>
    public enum GamePadTrigger
    {
        /// <summary>
        /// Default enum numbering makes Left 0 and Right 1.
        /// </summary>
        Left,
        Right
    }
}
