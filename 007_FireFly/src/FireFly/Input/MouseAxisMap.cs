/*
 * Maps a named binding to mouse axis input, marking device and map type and starting with a
 * Vector2 state.
 */
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    public class MouseAxisMap : InputMap
    {
        public MouseAxisMap(string binding)
        {
            DeviceType = HIDType.Mouse;
            MappingType = MapType.MouseAxisMap;
            Binding = binding;
            State = new FireflyVector2State();
        }
    }
}
