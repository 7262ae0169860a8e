using Microsoft.Xna.Framework;

namespace Firefly.Entities
{
    /// <summary>
    /// Represents an entity which draws a reflection to be captured by
    /// the scene
    /// </summary>
    public interface IReflectable
    {
        #region Methods

        /// <summary>
        /// Draws the entity into the reflection texture
        /// </summary>
        /// <param name="gameTime">A snapshot of timing values</param>
        /// <param name="world">The reflection matrix describing
        /// the reflected camera's perspective</param>
        void DrawReflection(GameTime gameTime, Matrix world);

        #endregion
    }
}
