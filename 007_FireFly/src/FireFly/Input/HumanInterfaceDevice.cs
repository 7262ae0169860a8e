using System;
using Firefly.Components;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Firefly.Input
{
    /// <summary>
    /// Base class for any type of hardware based control
    /// </summary>
    public abstract class HumanInterfaceDevice : IHumanInterfaceDevice
    {
        //Private member/local variables
        private Game _game;

        #region Fields

        // Fields for the IFireflyUpdateable interface
        private bool _enabled;
        /// <summary>
        /// This stays 0 until UpdateOrder is set, since Initialize does not touch it.
        /// </summary>
        private int _updateOrder;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Common method of checking button input state.
        /// Special care should be taken to seeing if a button that is pressed exists in the input maps.
        /// 
        /// Example: If a button was toggled using the flags, then the first button to be true
        /// should perform an action.  The second button after that should perform a different one.
        /// </summary>
        public List<IInputMap> InputMaps { get; protected set; }

        /// <summary>
        /// The type of the device that was registered (Keyboard, Mouse, GamePad)
        /// </summary>
        public HIDType DeviceType { get; protected set; }

        /// <summary>
        /// A reference to the game object currently in-use.
        /// </summary>
        public Game Game
        {
            get { return _game; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "The reference to the main Game object cannot be null.");
                }
                else
                {
                    _game = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes an InputDevice.  Call this before trying to do anything with it.
        /// </summary>
        /// <param name="game">A reference to the game object.</param>
        protected void Initialize(Game game)
        {
            // The setter rejects null, so a null game throws here before Enabled or InputMaps are
            // set, leaving InputMaps null.
            Game = game;

            // This goes through the virtual setter, so handlers already attached see
            // EnabledChanged(true) during initialization.
            Enabled = true;

            // Each call replaces the list with a new empty one, dropping any maps added before.
            InputMaps = new List<IInputMap>();
        }

        /// <summary>
        /// Initializes any specific properties or structures that may need to be set up.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #endregion Public Methods

        #region IFireflyUpdateable Members

        /// <summary>
        /// Event that is called when the update order of the object has changed.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        /// <summary>
        /// Event that is called after the update of the object is complete.
        /// </summary>
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;

        /// <summary>
        /// Event that is called when the enabled status of the object has changed.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;

        /// <summary>
        /// Indicates whether or not the component (or service) is enabled and 
        /// should be updated.
        /// </summary>
        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                // The value is stored and EnabledChanged raised on every assignment, even when the
                // value does not change.
                _enabled = value;

                // An event with no subscribers is null, so it is checked before raising.
                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        /// <summary>
        /// Indicates the order with which to update a component relative to all other
        /// components.  A higher value indicates the component should update later than 
        /// most other components.
        /// </summary>
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                // As with Enabled, UpdateOrderChanged is raised on every assignment, even with an
                // unchanged value.
                _updateOrder = value;

                if (UpdateOrderChanged != null)
                {
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
                }
            }
        }

        /// <summary>
        /// Along with Draw, defines the execution path of the game cycle.
        /// When the device is enabled, raises the UpdateComplete event.
        /// </summary>
        /// <param name="gameTime">  The current State of the Game Object ( contains timestamps etc.)</param>
        public virtual void Update(GameTime gameTime)
        {
            // A disabled device skips UpdateComplete entirely, so handlers only see updates while
            // it is enabled.
            if (Enabled)
            {
                if (UpdateComplete != null)
                {
                    UpdateComplete(this, gameTime);
                }
            }
        }

        #endregion IFireflyUpdateable Members

        #region IDisposable Members

        /// <summary>
        /// Indicates if the component has been disposed.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Immediately releases the unmanaged resources used by this object. You should
        /// always call dispose to clean up your object. Failure to do so might cause unexpected
        /// results.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // After an explicit Dispose the finalizer is no longer run for this object.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Marks HIDevice-derived objects as disposed.
        /// </summary>
        /// <param name="disposing">Determines if the object is actually being disposed</param>
        private void Dispose(bool disposing)
        {
            // Both Dispose() and the finalizer end here, so IsDisposed becomes true either way;
            // nothing else is released.
            IsDisposed = true;
        }

        //Make sure anything left floating around is cleaned up.
        ~HumanInterfaceDevice()
        {
            Dispose(false);
        }

        #endregion IDisposable Members
    }
}
