using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

namespace Firefly.Compositors
{
    /// <summary>A debug classs that calculates FPS and then displays it onto the game window or render target.</summary>
    public sealed class FPSCompositor : TextCompositor
    {
        /// <summary>
        /// These are the frames counted since the last recalculation, reset to zero each time the
        /// rate is recomputed.
        /// </summary>
        private int _elapsedFrames;
        /// <summary>
        /// This is real time, not game time, accumulated across updates. The part above 500 is kept
        /// after each recalculation.
        /// </summary>
        private double _millisecondsElapsed;
        /// <summary>
        /// This is the last computed rate, and it stays 0 until the first half-second window has
        /// passed.
        /// </summary>
        private double _framesPerSecond;

        /// <summary>Initializes a new instance of FPSCompositor class.</summary>
        /// <param name="game">The game instnace to use.</param>
        public FPSCompositor(Game game) : base(game) { }
        /// <summary>Initializes a new instance of FPSCompositor class.</summary>
        /// <param name="game">The game instnace to use.</param>
        /// <param name="position">The position of the FPSCompositor</param>
        /// <param name="fontColor">The starting font color of the FPSCompositor</param>
        /// <param name="spriteFont">The name of the SpriteFont to load. Must be in Content directory. Directory is <b>[Game Folder]/Content</b></param>
        public FPSCompositor(Game game, Vector2 position, Color fontColor, string spriteFont)
            : base(game, position, fontColor, spriteFont) { }
        /// <summary>Initializes a new instance of FPSCompositor class.</summary>
        /// <param name="game">The game instnace to use.</param>
        /// <param name="position">The position of the FPSCompositor</param>
        /// <param name="fontColor">The starting font color of the FPSCompositor</param>
        /// <param name="spriteFont">The name of the SpriteFont to load. Must be in Content directory. Directory is <b>[Game Folder]/Content</b></param>
        /// <param name="spriteBatch">The SpriteBatch instance to use. There cannot be two spritebatches in layer, and the SpriteBatch instance must be initalized already.</param>
        public FPSCompositor(Game game, Vector2 position, Color fontColor, string spriteFont, SpriteBatch spriteBatch)
            : base(game, position, fontColor, spriteFont, spriteBatch) { }
        /// <summary>Initializes a new instance of FPSCompositor class.</summary>
        /// <param name="game">The game instnace to use.</param>
        /// <param name="position">The position of the FPSCompositor</param>
        /// <param name="fontColor">The starting font color of the FPSCompositor</param>
        /// <param name="spriteFont">An already loaded SpriteFont.</param>
        public FPSCompositor(Game game, Vector2 position, Color fontColor, SpriteFont spriteFont)
            : base(game, position, fontColor, spriteFont) { }
        /// <summary>Initializes a new instance of FPSCompositor class.</summary>
        /// <param name="game">The game instnace to use.</param>
        /// <param name="position">The position of the FPSCompositor</param>
        /// <param name="fontColor">The starting font color of the FPSCompositor</param>
        /// <param name="spriteFont">An already loaded SpriteFont.</param>
        /// <param name="spriteBatch">The SpriteBatch instance to use. There cannot be two spritebatches in layer, and the SpriteBatch instance must be initalized already.</param>
        public FPSCompositor(Game game, Vector2 position, Color fontColor, SpriteFont spriteFont, SpriteBatch spriteBatch)
            : base(game, position, fontColor, spriteFont, spriteBatch) { }


        /// <summary>Calculates FPS</summary>
        /// <param name="gameTime">The timestep data to use.</param>
        private void CalculateFPS(GameTime gameTime)
        {
            // increment elapsed frames
            _elapsedFrames++;
            // add elapsed milliseconds
            _millisecondsElapsed += gameTime.ElapsedRealTime.TotalMilliseconds;
            // The rate is recomputed only once more than 500 ms have accumulated. For example, 30
            // frames over 510 ms gives 30 / 0.51 = 58.82 FPS, and the next window starts at 0.
            if (_millisecondsElapsed > 500) // update every half second
            {
                // find FPS by find ratio of cur elapsedframes / seconds elapsed.
                _framesPerSecond = _elapsedFrames / (_millisecondsElapsed / 1000);
                // reset
                _millisecondsElapsed = 0;
                // reset
                _elapsedFrames = 0;
            }
        }
        /// <summary>Calulates FPS and sets the Text field with that value.</summary>
        /// <param name="gameTime">Describes the current window timing.</param>
        public override void Update(GameTime gameTime)
        {
            // When disabled, neither the text nor the counters change, so the counted frames and
            // time resume from where they stopped.
            if (Enabled)
            {
                // The text is set before CalculateFPS runs, so it always shows the rate from an
                // earlier update. Invariant culture keeps the decimal point as '.' whatever the
                // system locale.
                Text = String.Format(CultureInfo.InvariantCulture.NumberFormat, "FPS: {0}", Math.Round(_framesPerSecond, 2).ToString(CultureInfo.InvariantCulture.NumberFormat));
                CalculateFPS(gameTime);
            }
            // The base update runs whether or not the compositor is enabled.
            base.Update(gameTime);
        }
    }
}
