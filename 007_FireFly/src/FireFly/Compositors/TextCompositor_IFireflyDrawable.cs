/*
 * Makes the text compositor drawable: visibility and draw order are stored in fields and announced
 * through events, and Draw renders the current text in its own sprite batch pass, then reports
 * completion.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Compositors
{
    public partial class TextCompositor : IFireflyDrawable
    {
        #region IFireflyDrawable

        public event FireflyEvent<IFireflyDrawable, FireFly.VisibleChangedEventArgs> VisibleChanged;

        public event FireflyEvent<IFireflyDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;

        public event FireflyEventWithTime<IFireflyDrawable> DrawComplete;

        public virtual bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                _visible = value;

                // Raised on every assignment, even when the new value equals the old one.
                if (VisibleChanged != null) VisibleChanged(this, new FireFly.VisibleChangedEventArgs(_visible));
            }
        }

        public virtual int DrawOrder
        {
            get
            {
                return _drawOrder;
            }

            set
            {
                _drawOrder = value;

                if (DrawOrderChanged != null) DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder));
            }
        }

        /// <summary>
        /// Draws text to game window.
        /// </summary>
        /// <param name="gameTime">The current game's timing information.</param>
        public virtual void Draw(GameTime gameTime)
        {
            // Hidden compositors neither draw nor raise DrawComplete.
            if (Visible)
            {
                // Each call opens and closes its own batch, so a shared SpriteBatch must not
                // already be between Begin and End when Draw runs.
                SpriteBatch.Begin();
                SpriteBatch.DrawString(SpriteFont, Text, Position, FontColor);
                SpriteBatch.End();

                if (DrawComplete != null)
                {
                    DrawComplete(this, gameTime);
                }
            }
        }
        #endregion
    }
}
