// Stand-in for XNA 3.1: Microsoft.Xna.Framework.GraphicsDeviceManager. It makes the stand-in device
// and keeps the preferred back buffer size, 800x600 unless set.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.GraphicsDeviceManager = this;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        /// <summary>
        /// This and SynchronizeWithVerticalRetrace are only stored in this stub; ApplyChanges
        /// ignores both, unlike XNA, which applies them to the device.
        /// </summary>
        public bool PreferMultiSampling { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }

        internal void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice();
            ApplyChanges();
        }

        public void ApplyChanges()
        {
            if (GraphicsDevice == null)
                return;
            GraphicsDevice.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            GraphicsDevice.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            GraphicsDevice.Viewport = new Viewport { Width = PreferredBackBufferWidth, Height = PreferredBackBufferHeight };
        }
    }
}
