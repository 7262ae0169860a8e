/*
 * Binds one trigger of a GamePadDevice to a processor. Its position properties forward to the
 * device's left or right trigger readings, so they always reflect the device's last two polls. An
 * unknown trigger value reads as 0 everywhere. A 0 delta makes GamePadDevice.Update skip this
 * map's processor.
 */
namespace Firefly.Input
{
    public class GamePadTriggerMap : InputMap<GamePadDevice, IGamePadTriggerMapProcessor>
    {
        public GamePadTrigger Trigger { get; private set; }

        public float CurrentPosition
        {
            get
            {
                switch (Trigger)
                {
                    case GamePadTrigger.Left:
                        return Device.CurrentLeftTriggerPosition;

                    case GamePadTrigger.Right:
                        return Device.CurrentRightTriggerPosition;

                    default:
                        return 0.0f;
                }
            }
        }

        public float PreviousPosition
        {
            get
            {
                switch (Trigger)
                {
                    case GamePadTrigger.Left:
                        return Device.PreviousLeftTriggerPosition;

                    case GamePadTrigger.Right:
                        return Device.PreviousRightTriggerPosition;

                    default:
                        return 0.0f;
                }
            }
        }

        /// <summary>
        /// For example, a trigger at 0.25 on the previous poll and 1.0 now gives 0.75. A negative
        /// result means it is being let go.
        /// </summary>
        public float PositionDelta
        {
            get
            {
                switch (Trigger)
                {
                    case GamePadTrigger.Left:
                        return Device.LeftTriggerPositionDelta;

                    case GamePadTrigger.Right:
                        return Device.RightTriggerPositionDelta;

                    default:
                        return 0.0f;
                }
            }
        }

        /// <summary>
        /// The action defaults to the empty string.
        /// </summary>
        public GamePadTriggerMap(GamePadDevice device, GamePadTrigger trigger, IGamePadTriggerMapProcessor processor)
            : this(device, trigger, processor, string.Empty) { }

        /// <summary>
        /// MapType.GamePadTriggerMap is the tag GamePadDevice.Update switches on before casting the
        /// map back to this class.
        /// </summary>
        public GamePadTriggerMap(GamePadDevice device, GamePadTrigger trigger, IGamePadTriggerMapProcessor processor, string action)
            : base(device, MapType.GamePadTriggerMap, processor, action)
        {
            Trigger = trigger;
        }
    }
}
