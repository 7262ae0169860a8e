namespace Firefly.Input
{
    /// <summary>
    /// Marks a processor of a game pad's maps.
    /// </summary>
    public interface IGamePadMapProcessor : IInputProcessor
    {
    }
}
