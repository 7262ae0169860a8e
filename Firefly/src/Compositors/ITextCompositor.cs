/*
 * Describes a compositor that places text in 2D with a chosen font and color.
 */
using Firefly.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Compositors
{
    public interface ITextCompositor : ICompositor, ISpatial2D
    {
        SpriteFont SpriteFont { get; set; }
        Color FontColor { get; set; }
        string Text { get; set; }
    }
}
