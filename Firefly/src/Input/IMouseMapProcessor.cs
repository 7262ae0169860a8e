namespace Firefly.Input
{
    /// <summary>
    /// Marks a processor of the mouse's maps.
    /// </summary>
    public interface IMouseMapProcessor : IInputProcessor
    {
    }
}
