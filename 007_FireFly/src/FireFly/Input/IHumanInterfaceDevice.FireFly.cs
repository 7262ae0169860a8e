using System.Collections.Generic;

namespace FireFly.Input
{
    /// <summary>
    /// Defines a interface for a HumanInterfaceDevice (HID).
    /// </summary>
    public interface IHumanInterfaceDevice : Components.IEngineComponent
    {
        /// <summary>
        /// Gets the list of IInputMaps.
        /// </summary>
        List<IInputMap> InputMaps
        {
            // One device can feed several maps; the list can be changed in place but not replaced.
            get;
        }

        /// <summary>
        /// Gets the InputDevice type.
        /// </summary>
        InputDevice InputDevice
        {
            // Tells which of Keyboard, Mouse or GamePad this device reads.
            get;
        }
    }
}
