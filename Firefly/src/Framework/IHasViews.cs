/*
 * Exposes the world, view and projection matrices as read-only values.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    public interface IHasViews
    {
        Matrix Projection { get; }
        Matrix View { get; }
        Matrix World { get; }
    }
}
