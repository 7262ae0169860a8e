namespace Firefly.Input
{
    /// <summary>A map that maps input from a trigger on a gamepad, to a game action.</summary>
    public class GamePadTriggerMap : InputMap
    {
        /// <summary>The gamepad trigger being mapped.</summary>
        public GamePadTrigger Trigger { get; set; }
        /// <summary>Initializes a new instance of the GamePadTriggerMap class.</summary>
        /// <param name="trigger">The trigger that is mapping.</param>
        /// <param name="binding">The unique identifier to call when this specific map evaluates as true.</param>
        public GamePadTriggerMap(GamePadTrigger trigger, string binding)
        {
            // The device and mapping type are fixed by this class, so only the trigger and binding
            // vary per instance.
            DeviceType = HIDType.GamePad;
            MappingType = MapType.GamePadTriggerMap;
            Trigger = trigger;
            Binding = binding;
            // A trigger gives an analog value rather than pressed or released, hence a float state
            // rather than a button state.
            State = new FireflyFloatState();
        }
    }
}
