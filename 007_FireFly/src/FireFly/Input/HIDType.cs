using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    /// <summary>
    /// Denotes the current input device
    /// </summary>
    public enum HIDType
    {
        Keyboard,
        Mouse,
        GamePad
    }

}
