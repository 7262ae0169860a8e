/*
 * Shows a frames-per-second reading as text drawn by the base text compositor. Draw sets Text from
 * the last computed rate and then passes the frame's real elapsed time to CalculateFPS, so
 * counting only happens while Visible. Both constructors set the same label.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuadTerrain.Compositors
{
  public class FPSCompositor : TextCompositor
  {
    private int _elapsedFrames;
    private double _millisecondsElapsed;
    private double _framesPerSecond;

    public FPSCompositor(Game game, float xPosition, float yPosition, Color fontColor, string spriteFont)
      : base(game, xPosition, yPosition, fontColor, spriteFont)
    {
      Label = "FPS: ";
    }

    public FPSCompositor(Game game, float xPosition, float yPosition, Color fontColor, SpriteFont spriteFont)
      : base(game, xPosition, yPosition, fontColor, spriteFont)
    {
      Label = "FPS: ";
    }

    private void CalculateFPS(GameTime gameTime)
    {
      _elapsedFrames++;

      _millisecondsElapsed += gameTime.ElapsedRealTime.TotalMilliseconds;

      // Recomputed roughly twice a second; the whole window, such as 520 ms, is counted against
      // its frames, so the next window starts at 0.
      if (_millisecondsElapsed > 500)
      {
        // For example, 260 frames over 520 ms gives 260 / 0.52 = 500.
        _framesPerSecond = _elapsedFrames / (_millisecondsElapsed / 1000.0);
        _millisecondsElapsed = 0;
        _elapsedFrames = 0;
      }
    }

    public override void Draw(GameTime gameTime)
    {
      if (Visible)
      {
        // Shows the rate from the last closed window, which is 0 until the first window ends.
        Text = Math.Round(_framesPerSecond, 2).ToString();

        CalculateFPS(gameTime);
      }

      base.Draw(gameTime);
    }
  }
}
