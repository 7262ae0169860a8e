namespace FireFly
{
    /// <summary>
    /// Something in the game world that input maps can be bound to. A parent entity that is to
    /// receive input must also implement the input processor interface.
    /// </summary>
    public interface IEntity
    {
    }
}
