/*
 * Pairs content loading with unloading for types that hold content.
 */
namespace Firefly.Framework
{
    public interface IHasContent
    {
        void LoadContent();
        void UnloadContent();
    }
}
