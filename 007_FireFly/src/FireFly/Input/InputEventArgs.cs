using System;

namespace FireFly.Input
{
    /// <summary>
    /// Carries one polled reading to an IInputProcessor together with the handler it should call.
    /// </summary>
    public class InputEventArgs : EventArgs
    {
        #region Properties
        
        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public InputDevice DeviceType
        {
            get; 
            set;
        }
        
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public object Data
        {
            // The runtime type depends on the device and map: KeyState for keys, Vector2 for
            // movement, double for the wheel, ButtonState for buttons. Receivers must cast to
            // match.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the handler.
        /// </summary>
        /// <value>
        /// The handler.
        /// </value>
        public GenericEventHandler EventHandler
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InputEventArgs" /> class.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="data">The data.</param>
        /// <param name="eventHandler">The handler.</param>
        public InputEventArgs(InputDevice deviceType, object data, GenericEventHandler eventHandler)
        {
            DeviceType = deviceType;
            Data = data;
            // Passed along so the processor can invoke the mapped callback itself.
            EventHandler = eventHandler;
        }
        #endregion
    }
}
