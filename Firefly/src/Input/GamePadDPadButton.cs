namespace Firefly.Input
{
    public delegate void GamePadDPadEventHandler(GamePadDPadMap map);

    /// <summary>
    /// Enumerates the possible buttons on a gamepad's DPad
    /// </summary>
    public enum GamePadDPadButton
    {
        /// <summary>
        /// Values run on from zero: Up 0, Down 1, Left 2, Right 3.
        /// </summary>
        Up = 0,
        Down,
        Left,
        Right
    }
}
