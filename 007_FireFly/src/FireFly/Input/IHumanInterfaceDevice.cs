using Firefly.Components;
using System.Collections.Generic;

namespace Firefly.Input
{
    /// <summary>
    /// Inherited by objects that are meant to generalize a player's input. Examples: keyboard input, mouse input, or gamepad input.
    /// </summary>
    public interface IHumanInterfaceDevice : IFireflyComponent
    {
        /// <summary>
        /// Maps this device fills in each frame with fresh state.
        /// </summary>
        List<IInputMap> InputMaps { get; }
        HIDType DeviceType { get; }
    }
}
