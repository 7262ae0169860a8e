/*
 * Binds a mouse device's movement to an axis processor. The three position properties read the
 * device on every access and store nothing, so they show whatever state the device holds at that
 * moment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    public class MouseAxisMap : InputMap<MouseDevice, IMouseAxisMapProcessor>
    {
        #region Properties

        public Vector2 CurrentPosition { get { return Device.CurrentPosition; } }
        public Vector2 PreviousPosition { get { return Device.PreviousPosition; } }
        public Vector2 PositionDelta { get { return Device.PositionDelta; } }

        #endregion

        #region Constructors

        public MouseAxisMap(MouseDevice device, IMouseAxisMapProcessor processor)
            : this(device, processor, string.Empty) { }

        public MouseAxisMap(MouseDevice device, IMouseAxisMapProcessor processor, string action)
            : base(device, MapType.MouseAxisMap, processor, action) { }

        #endregion
    }
}
