using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    /// <summary>
    /// Base for polled input devices: holds the input maps and the engine-component state (enabled
    /// flag, update order) with change events.
    /// </summary>
    public abstract class HumanInterfaceDevice : IHumanInterfaceDevice, FireFly.Components.IEngineComponent
    {
        #region Fields

        /// <summary>
        /// Indicates whether the component is enabled for updating.
        /// </summary>
        private bool _enabled = true;

        /// <summary>
        /// The execution order of this component.
        /// </summary>
        private int _updateOrder;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HumanInterfaceDevice" /> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public HumanInterfaceDevice(Game game)
        {
            // Derived devices reach the graphics device through Game, so a null game is rejected
            // up front.
            if (game == null)
            {
                throw new ArgumentNullException("Game", "The game cannot be null.");
            }

            Game = game;
            _enabled = true;
            // Subclasses add maps through their Map methods; the list is also public, so maps
            // added here directly must match the type the device's Update expects.
            InputMaps = new List<IInputMap>();
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets or sets the input maps.
        /// </summary>
        /// <value>
        /// The input maps.
        /// </value>
        public List<IInputMap> InputMaps
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the input device.
        /// </summary>
        /// <value>
        /// The input device.
        /// </value>
        public InputDevice InputDevice
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the game.
        /// </summary>
        /// <value>
        /// The game.
        /// </value>
        public Game Game
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IHumanInterfaceDevice" /> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                // The event fires on every assignment, even when the value does not change.
                _enabled = value;

                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets the update order.
        /// </summary>
        /// <value>
        /// The update order.
        /// </value>
        public int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }

            set
            {
                // As with Enabled, listeners are notified on every set, including repeats of the
                // same order.
                _updateOrder = value;

                if (UpdateOrderChanged != null)
                {
                    UpdateOrderChanged(this, new Firefly.UpdateOrderChangedEventArgs(_updateOrder));
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public virtual void Initialize()
        {

        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when [enabled changed].
        /// </summary>
        public event EventHandler EnabledChanged;
        
        /// <summary>
        /// Occurs when [update order changed].
        /// </summary>
        public event EventHandler UpdateOrderChanged;

        #endregion
    }
}
