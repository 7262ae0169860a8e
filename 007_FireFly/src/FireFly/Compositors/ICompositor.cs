using Firefly.Components;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Compositors
{
    /// <summary>
    /// This is micro-component that utilizes a spritebatch to make render composition more feasible
    /// </summary>
    public interface ICompositor : IDrawableFireflyComponent, ISpatial2D
    {
        /// <summary>
        /// Shared sprite batch that this compositor draws with.
        /// </summary>
        SpriteBatch SpriteBatch { get; set; }
    }
}
