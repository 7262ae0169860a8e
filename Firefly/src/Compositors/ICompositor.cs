using Firefly.Framework;

namespace Firefly.Compositors
{
    /// <summary>
    /// A placed element of the overlay that is updated and drawn each frame.
    /// </summary>
    public interface ICompositor : IDrawable, ISpatial2D
    {
    }
}
