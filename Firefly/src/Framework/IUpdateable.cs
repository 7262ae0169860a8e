using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    /// <summary>
    /// Objects with this interface will have their Update() method called
    /// every frame from the engine's game loop
    /// </summary>
    public interface IUpdateable
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether the object should be updated, the update counterpart of
        /// IDrawable.Visible.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the update order. Lower is faster
        /// </summary>
        int UpdateOrder { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called every frame to allow the object to update
        /// </summary>
        /// <param name="gameTime">A snapshot of timing values</param>
        void Update(GameTime gameTime);

        #endregion

    }
}
