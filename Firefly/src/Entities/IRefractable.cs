using Microsoft.Xna.Framework;

namespace Firefly.Entities
{
    /// <summary>
    /// Represents an entity capable of drawing a refraction to be captured by
    /// the scene
    /// </summary>
    public interface IRefractable
    {
        #region Methods

        /// <summary>
        /// Draws the entity to the refraction texture
        /// </summary>
        /// <param name="gameTime">A snapshot of timing values</param>
        void DrawRefraction(GameTime gameTime);

        #endregion
    }
}
