/*
 * Holds a 2D position, set as a Vector2 or by separate x and y values.
 */
using Microsoft.Xna.Framework;
namespace Firefly
{
    /// <summary>
    /// <see cref="ISpatial2D"/>
    /// </summary>
    public interface ISpatial2D
    {
        Vector2 Position { get; set; }

        void SetPosition(float x, float y);
    }
}
