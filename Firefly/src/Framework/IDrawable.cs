using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    /// <summary>
    /// Represents any entity which is visible, and can be drawn
    /// </summary>
    public interface IDrawable : IUpdateable
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the object should be drawn
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the drawing order of the object
        /// </summary>
        int DrawOrder { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called every frame to allow the object to draw
        /// </summary>
        /// <param name="gameTime">A snapshot of timing values</param>
        void Draw(GameTime gameTime);

        #endregion
    }
}
