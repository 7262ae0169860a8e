using Microsoft.Xna.Framework;

namespace Firefly.Compositors
{
    /// <summary>
    /// Manages sprite rendering of text as specified by position and sprite font.
    /// </summary>
    public partial class TextCompositor : ISpatial2D
    {
        #region Properties (Public)
        /// <summary>
        /// Gets or Sets the position of this game object.
        /// </summary>
        public Vector2 Position { get; set; }
        #endregion

        #region Methods (Public)
        /// <summary>
        /// Sets the position of this game object via two values.
        /// </summary>
        /// <param name="x">The x-axis</param>
        /// <param name="y">The y-axis</param>
        public void SetPosition(float x, float y)
        {
            // A new Vector2 is built because Vector2 is a struct. Position returns a copy, so its
            // X and Y cannot be assigned through the property.
            Position = new Vector2(x, y);
        }
        #endregion
    }
}
