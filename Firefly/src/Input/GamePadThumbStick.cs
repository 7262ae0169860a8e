namespace Firefly.Input
{
    public delegate void GamePadThumbStickEventHandler(GamePadThumbStickMap map);

    /// <summary>
    /// Enumerates the thumbsticks on a gamepad
    /// </summary>
    public enum GamePadThumbStick
    {
        /// <summary>
        /// Left is 0 and Right is 1.
        /// </summary>
        Left = 0,
        Right
    }
}
