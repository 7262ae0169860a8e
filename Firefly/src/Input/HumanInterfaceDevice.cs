using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Firefly.Collections;

namespace Firefly.Input
{
    /// <summary>
    /// Represents a device used as an input method, suchas keyboards, mice, and gamepads
    /// </summary>
    /// <typeparam name="S">The type of state a device should have(KeyboardState, MouseState, GamepadState)</typeparam>
    public abstract class HumanInterfaceDevice<S> : IHumanInterfaceDevice<S>
    {
        /// <summary>
        /// Instantiates an instance of the HumnInterfaceDevice class
        /// </summary>
        public HumanInterfaceDevice()
        {
            // A new device starts enabled, with an empty map list, so it processes updates before
            // any map is registered.
            Enabled = true;
            InputMaps = new List<IInputMap>();
        }

        /// <summary>
        /// The type of input device this instance is
        /// </summary>
        public HIDType DeviceType { get; protected set; }

        /// <summary>
        /// The current state of teh input device
        /// </summary>
        public S CurrentState { get; protected set; }

        /// <summary>
        /// The rpevious state of the input device
        /// </summary>
        public S PreviousState { get; protected set; }

        /// <summary>
        /// A collection of maps the device processes
        /// </summary>
        public List<IInputMap> InputMaps { get; protected set; }

        /// <summary>
        /// Registers an input map with the device(this artificially attaches the device to the input map and is required for the map to perform any desired actions)
        /// </summary>
        /// <param name="map">The input map to register</param>
        public void RegisterMap(IInputMap map)
        {
            // Maps are only ever appended, so registering the same map twice makes it processed
            // twice per update.
            InputMaps.Add(map);
        }

        /// <summary>
        /// Returns or sets whether or not the device will process update ticks
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the integer value of classes implementing <see cref="IUpdateable"/>
        /// </summary>
        public int UpdateOrder { get; set; }

        /// <summary>
        /// Updates the input device
        /// </summary>
        /// <param name="gameTime">A Gametime object that contains information about the applications current game time</param>
        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
