/*
 * Provides a default compositor that keeps enabled, visible, update-order and draw-order state and
 * announces changes to it through events. Both flags start true in the constructor, while the
 * order values and the 2D transform properties start at their type defaults. Every setter stores
 * the new value first and then raises its event, even when the value did not change. Update and
 * Draw do no work of their own beyond raising UpdateComplete or DrawComplete while Enabled or
 * Visible is true, so an override that does not call the base method raises no completion event.
 */
using Microsoft.Xna.Framework;
using Firefly.Framework;
using IUpdateable = Firefly.Framework.IUpdateable;
using IDrawable = Firefly.Framework.IDrawable;

namespace Firefly.Compositors
{
    public class CompositorBase
        : ICompositor
    {
        //
        // Events
        //

        #region IUpdateable Members

        public event GenericEvent<IUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;
        public event TimeEvent<IUpdateable> UpdateComplete;
        public event GenericEvent<IUpdateable, EnabledChangedEventArgs> EnabledChanged;

        #endregion

        #region IUpdateable Implementation Members

        /// <summary>
        /// Backing fields for Enabled and UpdateOrder; the constructor sets _enabled to true, and
        /// _updateOrder stays 0 until it is assigned.
        /// </summary>
        private bool _enabled;
        private int _updateOrder;

        #endregion

        #region IDrawable Members

        public event GenericEvent<IDrawable, VisibleChangedEventArgs> VisibleChanged;
        public event GenericEvent<IDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;
        public event TimeEvent<IDrawable> DrawComplete;

        #endregion

        #region IDrawable Implementation Members

        private bool _visible;
        private int _drawOrder;

        #endregion

        //
        // Properties
        //

        #region IUpdateable Members

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;

                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        public int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }
            set
            {
                // Captured before assignment so UpdateOrderChanged subscribers receive both the
                // new and the previous order; changing 0 to 5 sends 5 as the new value and 0 as
                // the old one.
                int oldValue = _updateOrder;
                _updateOrder = value;

                // Only raises event if there is at least one subscriber
                if (UpdateOrderChanged != null)
                {
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder, oldValue));
                }
            }
        }

        #endregion

        #region IDrawable Members

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;

                // Only raises event if there is at least one subscriber
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, new VisibleChangedEventArgs(_visible));
                }
            }
        }

        public int DrawOrder
        {
            get
            {
                return _drawOrder;
            }
            set
            {
                // Captured before assignment so DrawOrderChanged subscribers receive the new order
                // together with the one it replaced.
                int oldValue = _drawOrder;
                _drawOrder = value;

                // Only raises event if there is at least one subscriber
                if (DrawOrderChanged != null)
                {
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder, oldValue));
                }
            }
        }

        #endregion

        #region ISpatial2D Members

        /// <summary>
        /// Plain auto-properties with no validation; the constructor does not set Scale, so it
        /// starts as Vector2.Zero until assigned.
        /// </summary>
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; }

        #endregion

        //
        // Constructors
        //

        #region Constructors

        public CompositorBase()
        {
            _enabled = true;
            _visible = true;
        }

        #endregion

        //
        // Methods
        //

        #region IUpdateable Implementation Members

        public virtual void Update(GameTime gameTime)
        {
            // A disabled instance returns without raising UpdateComplete, so listeners hear about
            // completed updates only while Enabled is true.
            if (Enabled)
            {
                // Only raises event if there is at least one subscriber
                if (UpdateComplete != null)
                {
                    UpdateComplete(this, gameTime);
                }
            }
        }

        #endregion

        #region IDrawable Implementation Members

        public virtual void Draw(GameTime gameTime)
        {
            // An invisible instance returns without raising DrawComplete, so listeners hear about
            // completed draws only while Visible is true.
            if (Visible)
            {
                // Only raises event if there is at least one subscriber
                if (DrawComplete != null)
                {
                    DrawComplete(this, gameTime);
                }
            }
        }

        #endregion

        #region IHasContent Members

        /// <summary>
        /// Empty hooks for subclasses that own content; on the base class both calls do nothing.
        /// </summary>
        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }

        #endregion

        #region ISpatial2D Members

        /// <summary>
        /// Replaces Position with a new vector built from the two coordinates.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            Position = new Vector2(x, y);
        }

        #endregion
    }
}
