/*
 * Binds one gamepad directional-pad button to a binding string, marking the map as a gamepad
 * device and a D-pad map type.
 */
namespace Firefly.Input
{
    public class GamePadDPadMap : InputMap
    {
        #region Properties
        public GamePadDPadButton Button { get; set; }
        #endregion

        #region Constructor
        public GamePadDPadMap(GamePadDPadButton button, string binding)
        {
            this.DeviceType = HIDType.GamePad;
            this.MappingType = MapType.GamePadDPadMap;
            this.Button = button;
            this.Binding = binding;
            // Each map gets its own new button state object.
            this.State = new FireflyButtonState();
        }
        #endregion
    }
}
