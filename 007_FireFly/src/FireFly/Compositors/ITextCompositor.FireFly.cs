using Microsoft.Xna.Framework.Graphics;

namespace FireFly.Compositors
{
    /// <summary>
    /// Defines the base interface for a TextCompositor.
    /// A TextCompositor class draws text over the viewport that was defined.
    /// </summary>
    public interface ITextCompositor : ICompositor
    {
        /// <summary>
        /// Gets the reference of the SpriteBatch.
        /// </summary>
        SpriteBatch SpriteBatch
        {
            // Read-only; the compositor owns the batch it draws text with.
            get;
        }

        /// <summary>
        /// Gets or sets the SpriteFont.
        /// </summary>
        SpriteFont SpriteFont
        {
            get;
            // Settable so the font can be changed at run time; text cannot be measured or drawn
            // until a font is set.
            set;
        }

        /// <summary>
        /// Gets or sets the Color of the Font.
        /// </summary>
        Color FontColor
        {
            get;
            // Applies to the text this compositor draws.
            set;
        }
    }
}
