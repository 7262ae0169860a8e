using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace Firefly.Compositors
{
    /// <summary>
    /// Stacks registered overlays under a header line, each one text line lower.
    /// </summary>
    public class TextCompositorCollection : TextCompositor, ITextCompositorCollection
    {



        private List<ICompositor>                       _innerList;

        public float                                    Spacing             { get; set; }


        public TextCompositorCollection(Vector2 position, Color fontColor, String spriteFont, int spacing, float scale, float rotation)
            : base(position, fontColor, spriteFont, scale, rotation)
        {
            Initialize(spacing);
        }


        private void Initialize(int spacing)
        {
            Text                                        = "Compositor Collection:";
            // Count starts at 1 for the header line and counts only compositors placed
            // automatically, so it can differ from the number of items in the list.
            Count                                       = 1;
            Spacing                                     = spacing;
            _innerList                                  = new List<ICompositor>();
        }


        public override void Update(GameTime gameTime)
        {
            // Children update only while the collection is enabled, whatever their own Enabled
            // flag says.
            if (Enabled)
            {
                foreach (var compositor in _innerList)
                {
                    compositor.Update(gameTime);
                }

                base.Update(gameTime);
            }
        }


        /// <summary>
        /// Draws the collection's header text followed by the text of each <see cref="ITextCompositor" /> in the collection.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                Engine.Instance.SpriteBatch.Begin();
                Engine.Instance.SpriteBatch.DrawString(SpriteFont, Text, Position, FontColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
                foreach (var compositor in _innerList)
                {
                    // Non-text compositors are kept and updated, but nothing is drawn for them
                    // here.
                    if (compositor is ITextCompositor)
                    {
                        // Children are drawn with the collection's font color, not their own.
                        Engine.Instance.SpriteBatch.DrawString(SpriteFont, (compositor as ITextCompositor).Text, compositor.Position, FontColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0f);
                    }
                }

                Engine.Instance.SpriteBatch.End();

                base.Draw(gameTime);
            }
        }


        /// <summary>
        /// Gets the <see cref="ICompositor" /> located at the specified index in the collection.
        /// </summary>
        /// <param name="index">An integer value specifying the zero-based index of a <see cref="ICompositor" /> in the collection.</param>
        /// <returns>The <see cref="ICompositor" /> located at the specified index in the collection.</returns>
        /// <exception type="System.ArgumentOutOfRangeException">Thrown if the specified <paramref name="index" /> falls outside the range of available indexes.</exception>
        public ICompositor this[int index]
        {
            get
            {
                // A negative index is not checked here and falls to List<T>, which also throws
                // ArgumentOutOfRangeException.
                if (index < _innerList.Count)
                {
                    return _innerList[index];
                }

                throw new ArgumentOutOfRangeException("index", "The specified index does not fall within the available indexes of the collection's inner list.");
            }
        }


        public int Count { get; protected set; }


        /// <summary>
        /// Adds an <see cref="ICompositor" /> to the collection.
        /// </summary>
        /// <param name="compositor">The <see cref="ICompositor" /> to be added to the collection.</param>
        public void RegisterCompositor(ICompositor compositor)
        {
            // A new compositor takes the collection's current Enabled and Visible state; later
            // changes to the collection are not copied over.
            compositor.Enabled                      = Enabled;
            compositor.Visible                      = Visible;
            // Only a position with both coordinates negative marks a compositor for automatic
            // placement; others keep their given spot.
            if (compositor.Position.X < 0 && compositor.Position.Y < 0)
            {
                Count++;
                // The line height comes from measuring "M". With a height of 20, a scale of 1 and
                // spacing 4, the second item goes 24 below the header, and later items each go 20
                // lower, because spacing is added once and not per line.
                compositor.SetPosition(Position.X, Position.Y + (SpriteFont.MeasureString("M").Y) * Scale.Y * (Count - 1) + Spacing);
            }
            var textCompositor = compositor as ITextCompositor;
            if (textCompositor != null)
            {
                textCompositor.FontColor       = FontColor;
                textCompositor.SpriteFont      = SpriteFont;
            }
            _innerList.Add(compositor);
        }


        /// <summary>
        /// Clears the collection of all <see cref="ICompositor" /> components.
        /// </summary>
        public void Clear()
        {
            // Count goes back to the header line, so compositors added after clearing are placed
            // under it again.
            _innerList.Clear();
            Count = 1;
        }
    }
}
