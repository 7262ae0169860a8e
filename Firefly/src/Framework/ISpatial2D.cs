/*
 * Describes 2D placement: position, a single-angle rotation, per-axis scale and a component-wise
 * position setter.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    public interface ISpatial2D
    {
        Vector2 Position { get; set; }
        float Rotation { get; set; }
        Vector2 Scale { get; set; }

        void SetPosition(float x, float y);
    }
}
