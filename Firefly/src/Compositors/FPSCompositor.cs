using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

namespace Firefly.Compositors
{
    /// <summary>
    /// A FramesPerSecondCompositor is a TextCompositor which displays the current frames per second to the screen
    /// </summary>
    public sealed class FPSCompositor : TextCompositor
    {
        /// <summary>
        /// The amount of elpased frames current net
        /// </summary>
        private int _elapsedFrames;

        /// <summary>
        /// Milliseconds that have elapsed since the last frame completed
        /// </summary>
        private double _millisecondsElapsed;

        /// <summary>
        /// The current frames per secondaccording to the latest calculation
        /// </summary>
        private double _framesPerSecond;

        /// <summary>
        /// Instantiates an instance of the FPSCompositor class
        /// </summary>
        public FPSCompositor()
            : base()
        {

        }

        /// <summary>
        /// Instantiates an instance of the FPSCompositor class
        /// </summary>
        /// <param name="position">The tllx/tlly position of the textcomposotr</param>
        /// <param name="fontColor">The color of the font</param>
        /// <param name="spriteFont">The path and name of the spriteFont to be drawn</param>
        /// <param name="scale">The scale of the font</param>
        /// <param name="rotation">The rotation of the font in radians</param>
        public FPSCompositor(Vector2 position, Color fontColor, String spriteFont, float scale, float rotation)
            : base(position, fontColor, spriteFont, scale, rotation)
        {

        }

        /// <summary>
        /// Calculates the frames per second
        /// </summary>
        /// <param name="gameTime">A Gametime object that contains information about the applications current game time</param>
        private void CalculateFPS(GameTime gameTime)
        {
            // Frames and real time are summed until more than 500 ms have passed, then the rate is
            // recomputed; for example 31 frames over 510 ms gives about 60.78 fps.
            _elapsedFrames++;
            _millisecondsElapsed += gameTime.ElapsedRealTime.TotalMilliseconds;

            if (_millisecondsElapsed > 500)
            {
                _framesPerSecond = (double)(_elapsedFrames / (_millisecondsElapsed / 1000));
                // The whole window was counted against its frames, so the next one starts at 0.
                _millisecondsElapsed = 0;
                _elapsedFrames = 0;
            }
        }

        /// <summary>
        /// Updates the compositor
        /// </summary>
        /// <param name="gameTime">A Gametime object that contains information about the applications current game time</param>
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // The text shows the value from the last completed window before this frame is
                // counted; it reads 0 until the first window closes.
                Text = String.Format(CultureInfo.InvariantCulture.NumberFormat, "FPS: {0}", Math.Round(_framesPerSecond, 2).ToString(CultureInfo.InvariantCulture.NumberFormat));
                CalculateFPS(gameTime);
            }

            base.Update(gameTime);
        }
    }
}
