namespace Firefly.Input
{
    /// <summary>
    /// Marks an object that input maps can be bound to; each kind of map has its own processor
    /// interface deriving from this one.
    /// </summary>
    public interface IInputProcessor
    {
    }
}
