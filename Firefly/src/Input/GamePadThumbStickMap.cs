/*
 * Binds one thumbstick of a gamepad device to a processor and optional action, and reports that
 * stick's current, previous and changed position by reading the matching left or right property on
 * the device on every access.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Input
{
    public class GamePadThumbStickMap : InputMap<GamePadDevice, IGamePadThumbStickMapProcessor>
    {
        #region Fields
        #endregion
        #region Constructors
        public GamePadThumbStickMap(GamePadDevice device, GamePadThumbStick thumbStick, IGamePadThumbStickMapProcessor processor)
            : this(device, thumbStick, processor, string.Empty)
        {
        }
        public GamePadThumbStickMap(GamePadDevice device, GamePadThumbStick thumbStick, IGamePadThumbStickMapProcessor processor, string action)
            : base(device, MapType.GamePadThumbStickMap, processor, action)
        {
            // The stick is fixed at construction, since ThumbStick has a private setter.
            ThumbStick = thumbStick;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Read by all three position properties to choose which device member to return.
        /// </summary>
        public GamePadThumbStick ThumbStick
        {
            get;
            private set;
        }
        public Vector2 CurrentPosition
        {
            get
            {
                // Any GamePadThumbStick value other than Left or Right, such as an integer cast to
                // the enum, yields Vector2.Zero instead of throwing.
                switch (ThumbStick)
                {
                    case GamePadThumbStick.Left:
                        return Device.CurrentLeftThumbStickPosition;
                    case GamePadThumbStick.Right:
                        return Device.CurrentRightThumbStickPosition;
                    default:
                        return Vector2.Zero;
                }
            }
        }

        public Vector2 PreviousPosition
        {
            get
            {
                switch (ThumbStick)
                {
                    case GamePadThumbStick.Left:
                        return Device.PreviousLeftThumbStickPosition;
                    case GamePadThumbStick.Right:
                        return Device.PreviousRightThumbStickPosition;
                    default:
                        return Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// The delta comes from the device as reported, not computed here from CurrentPosition and
        /// PreviousPosition.
        /// </summary>
        public Vector2 PositionDelta
        {
            get
            {
                switch (ThumbStick)
                {
                    case GamePadThumbStick.Left:
                        return Device.LeftThumbStickPositionDelta;
                    case GamePadThumbStick.Right:
                        return Device.RightThumbStickPositionDelta;
                    default:
                        return Vector2.Zero;
                }
            }
        }
        #endregion
    }
}
