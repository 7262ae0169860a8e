// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Graphics.SpriteBatch and SpriteFont. Text drawn with
// DrawString goes into the device's frame line; a font measures from its size.
namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        internal SpriteFont(float size, float spacing)
        {
            Size = size;
            Spacing = spacing;
        }

        internal float Size { get; private set; }
        internal float Spacing { get; private set; }

        /// <summary>Each character is 0.6 of the size wide plus the spacing; a line is 1.25 of the size high.</summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int widest = 0;
            foreach (string line in lines)
                widest = System.Math.Max(widest, line.Length);
            return new Vector2(widest * (Size * 0.6f + Spacing), lines.Length * Size * 1.25f);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        private readonly GraphicsDevice _device;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            _device = graphicsDevice;
        }

        public void Begin() { }
        public void End() { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            _device.AddText(text);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            _device.AddText(text);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            _device.AddText(text);
        }
    }
}
