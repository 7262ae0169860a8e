/*
 * Enumerates input map kinds, whose values run from zero (KeyMap) to seven (GamePadTriggerMap).
 */
namespace Firefly.Input
{
    public enum MapType
    {
        KeyMap,
        MouseAxisMap,
        MouseButtonMap,
        MouseScrollMap,
        GamePadButtonMap,
        GamePadDPadMap,
        GamePadThumbStickMap,
        GamePadTriggerMap
    }
}
