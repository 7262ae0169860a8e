using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace Firefly.Compositors
{
    /// <summary>
    /// Implemented when a subclass can display written text, inherits from ICompositor
    /// </summary>
    public interface ITextCompositor : ICompositor
    {
        string Text { get; set; }
        SpriteFont SpriteFont { get; set; }
        /// <summary>
        /// Colour the Text is drawn in using SpriteFont.
        /// </summary>
        Color FontColor { get; set; }
    }
}
