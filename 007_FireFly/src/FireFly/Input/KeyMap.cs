/*
 * Binds a keyboard key to a binding string for the keyboard device, which advances the button
 * state created here on each enabled update.
 */
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    public class KeyMap : InputMap
    {
        public Microsoft.Xna.Framework.Input.Keys Key { get; set; }
        public KeyMap(Keys key, string binding)
        {
            DeviceType = HIDType.Keyboard;
            MappingType = MapType.KeyMap;
            Key = key;
            Binding = binding;
            State = new FireflyButtonState();
        }
    }
}
