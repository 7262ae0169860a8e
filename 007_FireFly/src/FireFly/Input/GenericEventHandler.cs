namespace FireFly.Input
{
    /// <summary>
    /// Handles an input map's event; data is the map's state, such as a KeyState for a key.
    /// </summary>
    public delegate void GenericEventHandler(object data);
}
