using Microsoft.Xna.Framework.Graphics;

namespace FireFly.Components
{
    /// <summary>
    /// Specifies a interface for a custom game component that can request to be drawn.
    /// </summary>
    public interface IDrawableEngineComponent : IEngineComponent, Microsoft.Xna.Framework.IDrawable
    {
        /// <summary>
        /// Gets the reference of the GraphicsDevice.
        /// </summary>
        GraphicsDevice GraphicsDevice
        {
            // Read-only; the component exposes the device it draws with but does not let callers
            // swap it.
            get;
        }
    }
}
