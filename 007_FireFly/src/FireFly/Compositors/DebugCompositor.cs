/*
 * Draws a debug text overlay: a heading line plus the text of each registered child compositor,
 * all in one sprite batch. A registered child takes this compositor's Game, enabled and visible
 * state, sprite batch, font and color. If the child has no position of its own, it is also stacked
 * below the heading. Changes to Enabled and Visible, along with Update and explicit Dispose, are
 * passed on to every child. A frames-per-second compositor is registered during construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firefly.Compositors
{
    public class DebugCompositor : TextCompositor, ICompositorCollection
    {
        private List<ICompositor> _innerList;
        public float Spacing { get; set; }

        public DebugCompositor(Game game, Vector2 position, Color fontColor, string spriteFont, int spacing)
            : base(game, position, fontColor, spriteFont)
        {
            Initialize(spacing);
        }

        public DebugCompositor(Game game, Vector2 position, Color fontColor, SpriteFont spriteFont, int spacing)
            : base(game, position, fontColor, spriteFont)
        {
            Initialize(spacing);
        }

        /// <summary>
        /// Order matters here: the list and the shared SpriteBatch must exist before
        /// RegisterCompositor runs, because registration hands that batch to the child. Count
        /// starts at 1 to reserve the heading row.
        /// </summary>
        private void Initialize(int spacing)
        {
            Text = "Debug Information:";
            Count = 1;
            Spacing = spacing;

            _innerList = new List<ICompositor>();

            SpriteBatch = new SpriteBatch(GraphicsDevice);

            RegisterCompositor(new FPSCompositor(Game));
        }
        
        #region | IFireflyComponent Implementation |

        private FireflyEventWithTime<IFireflyDrawable> _drawComplete;

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Children are switched before this compositor, so all of them end up in the same
                // enabled state.
                foreach (ICompositor compositor in _innerList)
                {
                    compositor.Enabled = value;
                }

                base.Enabled = value;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // Children update before this compositor's own base update, and only while this
                // one is enabled.
                foreach (ICompositor compositor in _innerList)
                {
                    compositor.Update(gameTime);
                }

                base.Update(gameTime);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are disposed only on explicit disposal, not from the finalizer path.
                foreach (ICompositor compositor in _innerList)
                {
                    compositor.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public event FireflyEventWithTime<IFireflyDrawable> DrawComplete
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _drawComplete += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _drawComplete -= value;
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                foreach (ICompositor compositor in _innerList)
                {
                    compositor.Visible = value;
                }

                base.Visible = value;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // The heading and all text children share one Begin/End pair. Only children
                // implementing ITextCompositor are drawn, each at its own Position but in this
                // compositor's FontColor.
                SpriteBatch.Begin();

                SpriteBatch.DrawString(SpriteFont, Text, Position, FontColor);

                foreach (ICompositor compositor in _innerList)
                {
                    if (compositor is ITextCompositor)
                    {
                        SpriteBatch.DrawString(SpriteFont, (compositor as ITextCompositor).Text, compositor.Position, FontColor);
                    }
                }

                SpriteBatch.End();

                if (_drawComplete != null)
                {
                    _drawComplete(this, gameTime);
                }
            }
        }

        #endregion

        #region | ICompositorCollection Implementation |

        public ICompositor this[int index]
        {
            get
            {
                // Only the upper bound is checked here. A negative index reaches the List indexer,
                // which throws ArgumentOutOfRangeException as well.
                if (index < _innerList.Count)
                {
                    return _innerList[index];
                }else
                {
                    throw new ArgumentOutOfRangeException("index", "The specified index does not fall within the available indexes of the collection's inner list.");
                }
            }
        }

        /// <summary>
        /// Counts laid-out rows, including the heading, rather than registered children. A child
        /// that brings its own position does not increase it.
        /// </summary>
        public int Count { get; protected set; }

        public void RegisterCompositor(ICompositor compositor)
        {
            compositor.Game = Game;
            compositor.Enabled = Enabled;
            compositor.Visible = Visible;

            compositor.SpriteBatch = SpriteBatch;

            // A position with both coordinates negative marks the child as unplaced. For example,
            // take Position (10,10), an "M" height of 16 and Spacing 4. The first unplaced child
            // raises Count to 2 and lands at y = 10 + 16 + 4 = 30; the next lands at 10 + 32 + 4 =
            // 46. Spacing is added once, not per row.
            if (compositor.Position.X < 0 && compositor.Position.Y < 0)
            {
                Count += 1;
                compositor.SetPosition(Position.X, Position.Y + (SpriteFont.MeasureString("M").Y * (Count-1)) + Spacing);
            }

            ITextCompositor debugOverlayComponent = compositor as ITextCompositor;

            if (debugOverlayComponent != null)
            {
                // Text children are given this compositor's font and color, replacing whatever
                // they had.
                debugOverlayComponent.FontColor = FontColor;
                debugOverlayComponent.SpriteFont = SpriteFont;
            }

            _innerList.Add(compositor);
        }

        /// <summary>
        /// Removes children without disposing them or changing their enabled or visible state.
        /// </summary>
        public void Clear()
        {
            _innerList.Clear();
            // Back to the heading row alone, so new children are laid out under it again.
            Count = 1;
        }

        #endregion
    }
}
