using Microsoft.Xna.Framework;

namespace Firefly.Compositors
{
    public partial class TextCompositor : IFireflyUpdateable
    {
        #region IFireflyUpdateable Members
        
        /// <summary>
        /// An event that fires when the update order of this object changes.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        /// <summary>
        /// An event that fires when the update loop for the current frame has completed.
        /// </summary>
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;

        /// <summary>
        /// An event that fires when this object's enabled toggle has changed.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;

        /// <summary>
        /// A toggle determining whether or not to enable the updating behavior of this object.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                // Raised on every assignment, even when the value does not change, and it carries
                // the new value.
                _enabled = value;

                if (EnabledChanged != null) EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
            }
        }

        /// <summary>
        /// The order in which this object is updated relative to all other IFireflyUpdateables.
        /// </summary>
        public virtual int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }

            set
            {
                // Raised on every assignment, like Enabled. This class only reports the order and
                // does not reorder anything itself.
                _updateOrder = value;

                if (UpdateOrderChanged != null) UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
            }
        }

        /// <summary>
        /// The update logic for this object.
        /// </summary>
        /// <param name="gameTime">The current game's timing information.</param>
        public virtual void Update(GameTime gameTime)
        {
            // UpdateComplete fires only while Enabled is true. With Enabled false, Update does
            // nothing at all.
            if (Enabled && UpdateComplete != null)
            {
                UpdateComplete(this, gameTime);
            }
        }
        #endregion
    }
}
