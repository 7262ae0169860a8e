using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Compositors
{
    /// <summary>
    /// Manages sprite rendering of text as specified by position and sprite font.
    /// </summary>
    public partial class TextCompositor : ITextCompositor
    {
        #region Fields
        /// <summary>
        /// Backing field for Game. The setter in the Firefly part rejects null.
        /// </summary>
        private Game _game;
        /// <summary>
        /// True when the SpriteBatch was passed in to a constructor rather than created here.
        /// </summary>
        private bool _sharedSpriteBatch;
        #endregion

        #region Fields (Firefly)
        // Updateable
        private bool _enabled;
        /// <summary>
        /// _enabled has no initializer and starts false, so Update raises UpdateComplete only after
        /// Enabled is set true.
        /// </summary>
        private int _updateOrder;

        // Drawable
        private bool _visible = true;
        /// <summary>
        /// Unlike _enabled, _visible starts true, so Draw renders as soon as the compositor exists.
        /// </summary>
        private int _drawOrder;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a default TextCompositor with no text to display, and the default position (-1, -1), the default font, and white font color.
        /// </summary>
        /// <param name="game">A reference to the Game object.</param>
        public TextCompositor(Game game)
        {
            // Game must be assigned first, because the GraphicsDevice property and font loading
            // both read through it.
            Game = game;

            // Text starts empty, so nothing visible is drawn until Text is set.
            Text = String.Empty;
            Position = new Vector2(-1, -1);
            FontColor = Color.White;

            // An empty name falls back to the Fonts/default asset.
            SpriteFont = InitializeSpriteFont(Game, String.Empty);
            // The compositor creates its own batch here, and Dispose later disposes it.
            SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// Constructs a TextCompositor with specified position, font color and sprite font, and loads sprite font content either (using the Content Manager object).
        /// </summary>
        /// <param name="game">A reference to the Game object.</param>
        /// <param name="position">The position of text relative to the game screen.</param>
        /// <param name="fontColor">The color of the font</param>
        /// <param name="spriteFont">The sprite font to use</param>
        public TextCompositor(Game game, Vector2 position, Color fontColor, string spriteFont)
        {
            // A null or empty name loads Fonts/default. The font is loaded before Initialize runs,
            // so the game's Content Manager must be usable at construction.
            Initialize(game, position, fontColor, InitializeSpriteFont(game, spriteFont), null);
        }

        /// <summary>
        /// Constructs a TextCompositor with specified position, font color, sprite font, and SpriteBatch to display text, and loads sprite font content either (using the Content Manager object).
        /// </summary>
        /// <param name="game">A reference to the Game object.</param>
        /// <param name="position">The position of text relative to the game screen.</param>
        /// <param name="fontColor">The color of the font</param>
        /// <param name="spriteFont">The sprite font to use</param>
        public TextCompositor(Game game, Vector2 position, Color fontColor, string spriteFont, SpriteBatch spriteBatch)
        {
            Initialize(game, position, fontColor, InitializeSpriteFont(game, spriteFont), spriteBatch);
        }

        /// <summary>
        /// Constructs a TextCompositor with specified position, font color and sprite font.
        /// </summary>
        /// <param name="game">A reference to the Game object.</param>
        /// <param name="position">The position of text relative to the game screen.</param>
        /// <param name="fontColor">The color of the font</param>
        /// <param name="spriteFont">The sprite font to use</param>
        public TextCompositor(Game game, Vector2 position, Color fontColor, SpriteFont spriteFont)
        {
            // A null font is replaced by Fonts/default. A given font is used as is and not loaded
            // again.
            Initialize(game, position, fontColor, InitializeSpriteFont(game, spriteFont), null);
        }

        /// <summary>
        /// Constructs a TextCompositor with specified position, font color, sprite font, and SpriteBatch to display text.
        /// </summary>
        /// <param name="game">A reference to the Game object.</param>
        /// <param name="position">The position of text relative to the game screen.</param>
        /// <param name="fontColor">The color of the font</param>
        /// <param name="spriteFont">The sprite font to use</param>
        public TextCompositor(Game game, Vector2 position, Color fontColor, SpriteFont spriteFont, SpriteBatch spriteBatch)
        {
            Initialize(game, position, fontColor, InitializeSpriteFont(game, spriteFont), spriteBatch);
        }
        #endregion

        #region IInitializable members
        /// <summary>
        /// Initializes and sets the produced TextCompositor's properties.
        /// </summary>
        /// <param name="position">The position of text to draw in game window</param>
        /// <param name="fontColor">The color to draw text with</param>
        /// <param name="spriteFont">The sprite font to use</param>
        /// <param name="spriteBatch">The spritebatch to draw text with</param>
        protected void Initialize(Game game, Vector2 position, Color fontColor, SpriteFont spriteFont, SpriteBatch spriteBatch)
        {
            // Assigned before the SpriteBatch below, which needs GraphicsDevice from Game.
            Game = game;

            Text = String.Empty;
            FontColor = fontColor;
            Position = position;

            SpriteFont = spriteFont;
            // A passed-in batch is used as is and may be shared with other code, so Dispose leaves
            // it to its owner.
            _sharedSpriteBatch = spriteBatch != null;
            SpriteBatch = spriteBatch ?? new SpriteBatch(GraphicsDevice);
        }
        #endregion

        #region Resource Management
        /// <summary>
        /// A utility method for initializing and loading the spritefont according to a default.
        /// </summary>
        private SpriteFont InitializeSpriteFont(Game game, string spriteFont)
        {
            // Null and empty both count as no name, and either loads the default.
            if (!String.IsNullOrEmpty(spriteFont))
            {
                // The game's ContentManager returns the same instance for repeated loads of one
                // asset name.
                return game.Content.Load<SpriteFont>(spriteFont);
            }

            return game.Content.Load<SpriteFont>(@"Fonts/default");
        }

        /// <summary>
        /// A utility method for initializing and loading the spritefont according to a default.
        /// </summary>
        private SpriteFont InitializeSpriteFont(Game game, SpriteFont spriteFont)
        {
            if (spriteFont != null)
            {
                return spriteFont;
            }

            return game.Content.Load<SpriteFont>(@"Fonts/default");
        }
        #endregion

        #region Properties (Public)
        /// <summary>
        /// Gets or Sets the text that will be displayed.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or Sets the SpriteFont used to display text.
        /// </summary>
        public SpriteFont SpriteFont { get; set; }

        /// <summary>
        /// Gets or Sets the color of the font.
        /// </summary>
        public Color FontColor { get; set; }

        /// <summary>
        /// Gets or Sets the SpriteBatch used to display text.
        /// </summary>
        public SpriteBatch SpriteBatch { get; set; }
        #endregion

        #region Properties (Game)
        /// <summary>
        /// Gets the graphics device of the game object.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            // Read on every access and never cached, so it follows whatever Game currently refers
            // to.
            get { return Game.GraphicsDevice; }
        }
        #endregion

        #region Methods (Game)
        /// <summary>
        /// Template for loading content following Game specifications. Override this method to inject loading behavior. (base is unused).
        /// </summary>
        public virtual void LoadContent() { }

        /// <summary>
        /// Template for unloading content following Game specifications. Override this method to inject unloading behavior. (base is unused)
        /// </summary>
        public virtual void UnloadContent() { }
        #endregion
    }
}
