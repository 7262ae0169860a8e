// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Game. Run makes the device, calls Initialize (whose
// base calls LoadContent), then runs frames - input, Update, Draw - until Exit, and prints one
// line per frame with what the screen would show.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable, IServiceProvider
    {
        private bool _exitRequested;

        public Game()
        {
            Content = new ContentManager(this);
            IsFixedTimeStep = true;
        }

        internal GraphicsDeviceManager GraphicsDeviceManager { get; set; }

        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get { return GraphicsDeviceManager == null ? null : GraphicsDeviceManager.GraphicsDevice; } }
        /// <summary>
        /// Always true in this stub, whereas XNA reports whether the game window is active.
        /// </summary>
        public bool IsActive { get { return true; } }
        public bool IsFixedTimeStep { get; set; }
        /// <summary>The step of a fixed-step game, XNA's default 1/60 s.</summary>
        private static readonly TimeSpan TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        object IServiceProvider.GetService(Type serviceType)
        {
            return serviceType == typeof(IGraphicsDeviceService) ? GraphicsDeviceManager : null;
        }

        protected virtual void Initialize() { LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Exit()
        {
            _exitRequested = true;
        }

        public void Run()
        {
            if (GraphicsDeviceManager != null)
                GraphicsDeviceManager.CreateDevice();
            InputScript.Load();
            Initialize();

            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero, total = TimeSpan.Zero;
            for (int frame = 1; !_exitRequested; frame++)
            {
                if (!InputScript.NextFrame())
                {
                    Exit();
                    break;
                }

                TimeSpan now = clock.Elapsed, real = now - last;
                last = now;
                // With a fixed step the stub reports exactly 1/60 s and runs one Update per frame
                // with no waiting or catch-up, unlike XNA, which paces frames and repeats Update
                // to hold the step.
                TimeSpan elapsed = IsFixedTimeStep ? TargetElapsedTime : real;
                total += elapsed;
                GameTime gameTime = new GameTime(total, elapsed, real);

                Update(gameTime);
                if (GraphicsDevice != null)
                    GraphicsDevice.BeginFrame();
                Draw(gameTime);
                if (GraphicsDevice != null)
                    Console.WriteLine(GraphicsDevice.EndFrame(frame));
            }
            UnloadContent();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
