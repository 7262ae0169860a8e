namespace Firefly.Input
{
    /// <summary>
    /// Denotes the class used as an input map. <see cref="Firefly.Input.IInputMap"/>
    /// </summary>
    public enum MapType
    {
        KeyMap,
        MouseAxisMap,
        MouseButtonMap,
        MouseScrollMap,
        GamePadButtonMap,
        GamePadDPadMap,
        GamePadThumbStickMap,
        GamePadTriggerMap,
    }
}
