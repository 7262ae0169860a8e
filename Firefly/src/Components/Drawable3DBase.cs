using Firefly.Framework;
using Microsoft.Xna.Framework;

namespace Firefly.Components
{
    public abstract class Drawable3DBase : Updateable3DBase, IHasContent, ICanDraw
    {
        /// <summary>
        /// Objects start visible.
        /// </summary>
        private bool _visible = true;
        private int _drawOrder;

        /// <summary>
        ///     Creates a new drawable object.
        /// </summary>
        protected Drawable3DBase()
        {
        }

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        { }

        public event GenericEvent<ICanDraw, VisibleChangedEventArgs> VisibleChanged;
        public event GenericEvent<ICanDraw, DrawOrderChangedEventArgs> DrawOrderChanged;
        public event TimeEvent<ICanDraw> DrawComplete;

        /// <summary>
        ///     Indicates whether or not the component should be drawn
        ///     during the draw loop.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                // Raised on every assignment, even when the value is unchanged, so listeners may
                // see repeated notifications with the same visibility.
                VisibleChanged?.Invoke(this, new VisibleChangedEventArgs(_visible));
            }
        }

        /// <summary>
        ///     Indicates the relative order the component should be
        ///     drawn compared to other components in the
        ///     <see cref="Game" />.
        /// </summary>
        public int DrawOrder
        {
            get { return _drawOrder; }
            set
            {
                // The previous value is captured before overwriting so listeners receive both new
                // and old order; like Visible, the event fires even when the value does not
                // change.
                var oldValue = _drawOrder;
                _drawOrder = value;
                DrawOrderChanged?.Invoke(this, new DrawOrderChangedEventArgs(_drawOrder, oldValue));
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
            // Only visible objects report completion; overrides should call this base after
            // drawing so DrawComplete fires last.
            if (Visible)
                DrawComplete?.Invoke(this, gameTime);
        }
    }
}
