namespace Firefly.Input
{
    /// <summary>
    /// Holds the header values of classes capable of being serialized inside
    /// input mapping systems
    /// </summary>
    public struct InputBindingType
    {
        /// <summary>
        /// Each value equals its constant's name; MouseScrollWheelMap here does not match
        /// MapType.MouseScrollMap by name.
        /// </summary>
        public const string KeyMap = "KeyMap";
        public const string MouseAxisMap = "MouseAxisMap";
        public const string MouseButtonMap = "MouseButtonMap";
        public const string MouseScrollWheelMap = "MouseScrollWheelMap";
        public const string GamePadButtonMap = "GamePadButtonMap";
        public const string GamePadDPadMap = "GamePadDPadMap";
        public const string GamePadThumbStickMap = "GamePadThumbStickMap";
        public const string GamePadTriggerMap = "GamePadTriggerMap";
    }
}
