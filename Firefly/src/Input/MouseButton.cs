namespace Firefly.Input
{
    #region Delegates

    public delegate void MouseButtonEventHandler(MouseButtonMap map);

    #endregion

    /// <summary>
    /// Enumerates the possible buttons on a mouse
    /// </summary>
    public enum MouseButton
    {
        /// <summary>
        /// Values run on from zero, so XButton2 is 4.
        /// </summary>
        LeftButton = 0,
        MiddleButton,
        RightButton,
        XButton1,
        XButton2
    }
}
