using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Framework;

namespace Firefly.Compositors
{
    /// <summary>
    /// Represents a compositor for drawing text to the screen
    /// </summary>
    public class TextCompositor : CompositorBase, ITextCompositor
    {
        /// <summary>
        /// Instantiates an instance of the TextCompositor class
        /// </summary>
        public TextCompositor()
            : base()
        {
            //set preferred defaults
            Initialize(new Vector2(-1, -1), Color.White, InitializeSpriteFont(String.Empty), 1.0f, 0.0f);
        }

        /// <summary>
        /// Instantiates an instance of the TextCompositor class
        /// </summary>
        /// <param name="position">The tllx/tlly position of the textcomposotr</param>
        /// <param name="fontColor">The color of the font</param>
        /// <param name="spriteFont">The path and name of the spriteFont to be drawn</param>
        /// <param name="scale">The scale of the font</param>
        /// <param name="rotation">The rotation of the font in radians</param>
        public TextCompositor(Vector2 position, Color fontColor, String spriteFont, float scale, float rotation)
        {
            // A null or empty font name falls back to "Fonts/default".
            Initialize(position, fontColor, InitializeSpriteFont(spriteFont), scale, rotation);
        }

        /// <summary>
        /// Initializes any required properties on the text compositor
        /// </summary>
        /// <param name="position"></param>
        /// <param name="fontColor"></param>
        /// <param name="spriteFont"></param>
        /// <param name="scale"></param>
        /// <param name="rotation"></param>
        protected void Initialize(Vector2 position, Color fontColor, SpriteFont spriteFont, float scale, float rotation)
        {
            Text = String.Empty;
            FontColor = fontColor;
            Position = position;
            SpriteFont = spriteFont;
            // The single scale value fills both axes; Draw uses only the X component.
            Scale = new Vector2(scale, scale);
            Rotation = rotation;
        }

        /// <summary>
        /// Loads the required sprite font
        /// </summary>
        /// <param name="spriteFont">The path ansd name of the spritefont</param>
        /// <returns></returns>
        private SpriteFont InitializeSpriteFont(String spriteFont)
        {
            // Loads the named font, or "Fonts/default" when the name is null or empty.
            if (!String.IsNullOrEmpty(spriteFont))
                return Engine.Instance.ContentManager.Load<SpriteFont>(spriteFont);
            else
                return Engine.Instance.ContentManager.Load<SpriteFont>("Fonts/default");
        }

        /// <summary>
        /// Loads the default sprite font
        /// </summary>
        /// <param name="spriteFont">The sprite font to use, if the sprite font is not null, otherwise use a default spritefont</param>
        /// <returns></returns>
        private SpriteFont InitializeSpriteFont(SpriteFont spriteFont)
        {
            // Returns the given font, or loads "Fonts/default" when it is null.
            if (spriteFont != null)
                return spriteFont;

            return Engine.Instance.ContentManager.Load<SpriteFont>("Fonts/default");
        }
        
        /// <summary>
        /// Gets or sets the text to be drawn
        /// </summary>
        public String Text { get; set; }
        
        /// <summary>
        /// Gets or sets the spritefont of the text
        /// </summary>
        public SpriteFont SpriteFont { get; set; }

        /// <summary>
        /// Gets or sets the font color of the text
        /// </summary>
        public Color FontColor { get; set; }

        /// <summary>
        /// Draws the composotr tothe screen
        /// </summary>
        /// <param name="gameTime">A Gametime object that contains information about the applications current game time</param>
        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // Begin and End wrap each draw of this compositor, so each text compositor uses
                // its own sprite batch pass.
                Engine.Instance.SpriteBatch.Begin();

                // The origin is zero, so rotation turns the text about its top-left corner at
                // Position.
                Engine.Instance.SpriteBatch.DrawString(SpriteFont, Text, Position, FontColor, Rotation, Vector2.Zero, Scale.X, SpriteEffects.None, 0.0f);

                Engine.Instance.SpriteBatch.End();

                base.Draw(gameTime);
            }
        }
    }
}
