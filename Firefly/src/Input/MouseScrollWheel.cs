namespace Firefly.Input
{
    /// <summary>
    /// Handles a mouse wheel scrolling
    /// </summary>
    public delegate void MouseScrollWheelEventHandler(MouseScrollWheelMap map);
}
