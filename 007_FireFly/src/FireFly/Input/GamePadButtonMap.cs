using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    /// <summary>
    /// Represents a gamepad button input map
    /// </summary>
    public class GamePadButtonMap : InputMap
    {
        #region Properties
        public GamePadButton Button { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="button"></param>
        /// <param name="binding"></param>
        public GamePadButtonMap(GamePadButton button, string binding)
        {
            // Devices choose how to update a map from MappingType, and State must be the type that
            // path expects; here that is a button state.
            this.DeviceType = HIDType.GamePad;
            this.MappingType = MapType.GamePadButtonMap;
            this.Button = button;
            this.Binding = binding;
            // Each map gets its own state instance, so two maps never share press tracking.
            this.State = new FireflyButtonState();
        }
        #endregion
    }
}
