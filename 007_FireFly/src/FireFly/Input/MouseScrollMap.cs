/*
 * Ties the mouse scroll wheel to a binding string, keeping the wheel value in a float state that
 * the mouse device sets.
 */
namespace Firefly.Input
{
    public class MouseScrollMap : InputMap
    {
        #region Constructors
        public MouseScrollMap(string binding)
        {
            this.DeviceType = HIDType.Mouse;
            this.MappingType = MapType.MouseScrollMap;
            this.Binding = binding;
            this.State = new FireflyFloatState();
        }
        #endregion
    }
}
