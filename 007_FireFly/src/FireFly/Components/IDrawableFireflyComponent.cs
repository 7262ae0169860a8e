using Firefly.Shaders;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components
{
    /// <summary>
    /// Inherited by components that are rendered extending the ease of use of a <see cref="IFireflyComponent"/>
    /// to include a rendering interface and a loadable graphics content interface
    /// </summary>
    public interface IDrawableFireflyComponent : IFireflyComponent, IFireflyDrawable
    {
        GraphicsDevice GraphicsDevice { get; }

        /// <summary>
        /// Loads graphics resources; UnloadContent releases them.
        /// </summary>
        void LoadContent();
        void UnloadContent();
    }
}
