using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Firefly.Framework;
using Firefly.SceneManagement;
using Microsoft.Xna.Framework;

namespace Firefly.Components
{
    /// <summary>
    /// An abstract general update-able component that can be included in any scene
    /// </summary>
    public abstract class Updateable2DBase : IComponent, ICanUpdate, ISpatial2D
    {
        /// <summary>
        /// A generic event triggered when the update ordering changes.
        /// </summary>
        private GenericEvent<ICanUpdate, UpdateOrderChangedEventArgs> _updateOrderChangedEvent;
        
        /// <summary>
        /// A generic event triggered just after the component updates.
        /// </summary>
        private TimeEvent<ICanUpdate> _updateCompleteEvent;

        /// <summary>
        /// Event triggered when the Enabled property changes.
        /// </summary>
        private GenericEvent<ICanUpdate, EnabledChangedEventArgs> _enabledChangedEvent;

        /// <summary>
        /// The Scene object that this component is parented to.
        /// </summary>
        public IScene Parent { get; set; }

        /// <summary>
        /// Auxiliary field for the public property representing the update ordering
        /// </summary>
        private int _updateOrder;

        /// <summary>
        /// This method is called when the scene has finished loading all of its components.
        /// </summary>
        public virtual void Initialize() { }

        /// <summary>
        /// Event triggered when the update ordering changes.
        /// </summary>
        public event GenericEvent<ICanUpdate,
            UpdateOrderChangedEventArgs> UpdateOrderChanged
        {
            // Synchronized makes these add and remove accessors lock on this instance, so
            // concurrent subscriptions do not drop handlers. The same holds for the two events
            // below.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _updateOrderChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _updateOrderChangedEvent -= value; }
        }

        /// <summary>
        /// Event triggered when the component has finished updating.
        /// </summary>
        public event TimeEvent<ICanUpdate> UpdateComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _updateCompleteEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _updateCompleteEvent -= value; }
        }

        /// <summary>
        /// Event triggered when the Enabled property changes.
        /// </summary>
        public event GenericEvent<ICanUpdate,
            EnabledChangedEventArgs> EnabledChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _enabledChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _enabledChangedEvent -= value; }
        }

        /// <summary>
        /// Boolean property representing whether the object should update. False indicates the object is irrelevant and thus should not be updated.
        /// </summary>
        private bool _enabled = true; 
        public bool Enabled
        {
            get { return _enabled; }
            set 
            {
                // The value is stored and the event raised on every set, even when the new value
                // equals the old one.
                _enabled = value;
                // With no subscribers the delegate field is null, and invoking it would throw.
                if (_enabledChangedEvent != null)
                {
                    _enabledChangedEvent(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        /// <summary>
        /// Used at engine initialization to determine the order that a component's update method gets called,
        /// when compared with all of the other components in the scene.
        /// </summary>
        public int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                // The previous value is kept before overwriting so listeners get both. For
                // example, changing 0 to 5 passes new 5 and old 0. The event fires even when the
                // value is unchanged.
                int oldValue = _updateOrder;
                _updateOrder = value;
                if (_updateOrderChangedEvent != null)
                {
                    _updateOrderChangedEvent.Invoke(this, 
                        new UpdateOrderChangedEventArgs(_updateOrder, oldValue));
                }
            }
        }

        /// <summary>
        /// Called once for each game iteration.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            // The base method only raises UpdateComplete, and only while Enabled, so a disabled
            // component raises nothing. Overrides should call base.Update after their own work so
            // listeners hear of it after the update. If an override skips the call, the event
            // never fires.
            if (Enabled && _updateCompleteEvent!=null) _updateCompleteEvent(this, gameTime);
        }

        /// <summary>
        /// Position in 2D space, represented by a Vector 2 from MonoGame.Framework.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Sets the Position property but using two floats.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetPosition(float x, float y)
        {
            Position = new Vector2(x, y);
        }
    }
}
