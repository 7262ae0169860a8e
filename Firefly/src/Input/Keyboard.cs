/*
 * Declares the delegate type for handlers that receive a KeyMap.
 */
namespace Firefly.Input
{
    public delegate void KeyboardEventHandler(KeyMap map);
}
