/*
 * Binds the mouse scroll wheel to a processor and optional action; it stores nothing beyond what
 * its base class keeps, and each property forwards straight to the device, so values change as the
 * device's state does.
 */
namespace Firefly.Input
{
    public class MouseScrollWheelMap : InputMap<MouseDevice, IMouseScrollWheelMapProcessor>
    {
        #region Fields
        #endregion
        #region Constructors

        public MouseScrollWheelMap(MouseDevice device, IMouseScrollWheelMapProcessor processor)
            : this(device, processor, string.Empty)
        {

        }
        /// <summary>
        /// Registers under MapType.MouseScrollMap; the shorter constructor passes an empty action
        /// string.
        /// </summary>
        public MouseScrollWheelMap(MouseDevice device, IMouseScrollWheelMapProcessor processor, string action)
            : base(device, MapType.MouseScrollMap, processor, action)
        {

        }
        #endregion
        #region Properties
        public int CurrentScrollPosition
        {
            get
            {
                return Device.CurrentScrollPosition;
            }
        }
        public int PreviousScrollPosition
        {
            get
            {
                return Device.PreviousScrollPosition;
            }
        }
        public int ScrollDelta
        {
            get
            {
                return Device.ScrollDelta;
            }
        }
        #endregion
    }
}
