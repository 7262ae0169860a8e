namespace Firefly.Input
{
    public delegate void GamePadButtonEventHandler(GamePadButtonMap map);

    /// <summary>
    /// Enumerates the possible buttons on a gamepad
    /// </summary>
    public enum GamePadButton
    {
        /// <summary>
        /// Values run on from an explicit zero, so BigButton is 10.
        /// </summary>
        A = 0,
        B,
        X,
        Y,
        LeftShoulder,
        RightShoulder,
        LeftStick,
        RightStick,
        Start,
        Back,
        BigButton
    }
}
