/*
 * Polls one controller each frame and feeds its readings into registered input maps. Callers bind
 * buttons, D-pad directions, thumbsticks and triggers to named bindings through the Map methods,
 * which append to the shared InputMaps list. Update takes a single GamePadState snapshot for
 * PlayerIndex, then dispatches each map on its MappingType and its class to the matching static
 * resolver. Digital inputs become a pressed flag passed to the map's button state, while sticks
 * and triggers copy their analog values straight into the map's state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    public class GamePadDevice : HumanInterfaceDevice
    {
        /// <summary>
        /// Selects which controller Update polls; changing it moves every existing map to another
        /// controller on the next frame without rebinding.
        /// </summary>
        public PlayerIndex PlayerIndex { get; set; }

        public GamePadDevice(Game game, PlayerIndex playerIndex)
        {
            // Base setup runs first; DeviceType and PlayerIndex keep their defaults until the next
            // two lines assign them.
            Initialize(game);
            DeviceType = HIDType.GamePad;
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// Appends without checking for duplicates, so mapping the same button twice gives two maps
        /// that are both updated each frame; the returned map is how the caller reaches its state.
        /// </summary>
        public IInputMap MapButton(GamePadButton button, string binding)
        {
            IInputMap map = new GamePadButtonMap(button, binding);
            this.InputMaps.Add(map);
            return map;
        }

        public IInputMap MapThumbStick(GamePadThumbStick thumbStick, string binding)
        {
            IInputMap map = new GamePadThumbStickMap(thumbStick, binding);
            this.InputMaps.Add(map);
            return map;
        }

        public IInputMap MapDPad(GamePadDPadButton button, string binding)
        {
            IInputMap map = new GamePadDPadMap(button, binding);
            this.InputMaps.Add(map);
            return map;
        }

        public IInputMap MapTrigger(GamePadTrigger trigger, string binding)
        {
            IInputMap map = new GamePadTriggerMap(trigger, binding);
            this.InputMaps.Add(map);
            return map;
        }

        /// <summary>
        /// Maps the button enum onto the XNA Buttons struct; any value with no matching case reads
        /// as Released rather than throwing.
        /// </summary>
        private static ButtonState ResolveButtonState(GamePadState state, GamePadButton button)
        {
            switch (button)
            {
                case GamePadButton.A:
                    {
                        return state.Buttons.A;
                    }
                case GamePadButton.B:
                    {
                        return state.Buttons.B;
                    }
                case GamePadButton.Back:
                    {
                        return state.Buttons.Back;
                    }
                case GamePadButton.LeftShoulder:
                    {
                        return state.Buttons.LeftShoulder;
                    }
                case GamePadButton.LeftStick:
                    {
                        return state.Buttons.LeftStick;
                    }
                case GamePadButton.RightShoulder:
                    {
                        return state.Buttons.RightShoulder;
                    }
                case GamePadButton.RightStick:
                    {
                        return state.Buttons.RightStick;
                    }
                case GamePadButton.Start:
                    {
                        return state.Buttons.Start;
                    }
                case GamePadButton.X:
                    {
                        return state.Buttons.X;
                    }
                case GamePadButton.Y:
                    {
                        return state.Buttons.Y;
                    }
                case GamePadButton.BigButton:
                    {
                        return state.Buttons.BigButton;
                    }
            }
            return ButtonState.Released;
        }

        /// <summary>
        /// Same pattern for D-pad directions; a value with no matching case reads as Released.
        /// </summary>
        private static ButtonState ResolveDPadState(GamePadState state, GamePadDPadButton button)
        {
            switch (button)
            {
                case GamePadDPadButton.Down:
                    {
                        return state.DPad.Down;
                    }
                case GamePadDPadButton.Left:
                    {
                        return state.DPad.Left;
                    }
                case GamePadDPadButton.Right:
                    {
                        return state.DPad.Right;
                    }
                case GamePadDPadButton.Up:
                    {
                        return state.DPad.Up;
                    }
            }
            return ButtonState.Released;
        }

        /// <summary>
        /// Returns the stick position, each axis from -1 to 1 in XNA; a value with no matching case
        /// gives Vector2.Zero, the same as a centered stick.
        /// </summary>
        private static Vector2 ResolveThumbStickState(GamePadState state, GamePadThumbStick thumbStick)
        {
            switch (thumbStick)
            {
                case GamePadThumbStick.Left:
                    {
                        return state.ThumbSticks.Left;
                    }
                case GamePadThumbStick.Right:
                    {
                        return state.ThumbSticks.Right;
                    }
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Returns the trigger pull from 0 (released) to 1 (fully pressed); a value with no
        /// matching case gives 0.
        /// </summary>
        private static float ResolveTriggerState(GamePadState state, GamePadTrigger trigger)
        {
            switch (trigger)
            {
                case GamePadTrigger.Left:
                    {
                        return state.Triggers.Left;
                    }
                case GamePadTrigger.Right:
                    {
                        return state.Triggers.Right;
                    }
            }
            return 0.0f;
        }

        public override void Update(GameTime gameTime)
        {
            // When disabled, nothing is polled and base.Update is skipped, so this method leaves
            // every map state at its last values.
            if (Enabled)
            {
                // One snapshot serves every map, so all of them see the same frame; a disconnected
                // controller yields a state with everything released and zeroed.
                GamePadState state = GamePad.GetState(this.PlayerIndex);
                foreach (IInputMap map in this.InputMaps)
                {
                    switch (map.MappingType)
                    {
                        // MappingType picks this branch, but the class checks pick the resolver: a
                        // map of neither class keeps buttonState at Released and is fed false.
                        case MapType.GamePadButtonMap:
                        case MapType.GamePadDPadMap:
                            {
                                bool readState = false;
                                ButtonState buttonState = ButtonState.Released;
                                if (map is GamePadButtonMap)
                                {
                                    buttonState = GamePadDevice.ResolveButtonState(state, (map as GamePadButtonMap).Button);
                                }
                                else if (map is GamePadDPadMap)
                                {
                                    buttonState = GamePadDevice.ResolveDPadState(state, (map as GamePadDPadMap).Button);
                                }
                                // Turns ButtonState into a bool, Pressed giving true; the result
                                // goes to map.State through an as-cast used without a null check,
                                // so each digital map's State must implement IFireflyButtonState.
                                switch (buttonState)
                                {
                                    case ButtonState.Pressed:
                                        {
                                            readState = true;
                                            break;
                                        }
                                    case ButtonState.Released:
                                        {
                                            readState = false;
                                            break;
                                        }
                                }
                                (map.State as IFireflyButtonState).Update(gameTime, readState);
                                break;
                            }
                        // The stick vector is written as-is each frame with no edge tracking; the
                        // map must be a GamePadThumbStickMap and its State must implement
                        // IFireflyVector2State, as both casts are used unchecked.
                        case MapType.GamePadThumbStickMap:
                            {
                                (map.State as IFireflyVector2State).Value = GamePadDevice.ResolveThumbStickState(state, (map as GamePadThumbStickMap).ThumbStick);
                                break;
                            }
                        // Same for triggers: the map must be a GamePadTriggerMap with a State
                        // implementing IFireflyFloatState.
                        case MapType.GamePadTriggerMap:
                            {
                                (map.State as IFireflyFloatState).Value = GamePadDevice.ResolveTriggerState(state, (map as GamePadTriggerMap).Trigger);
                                break;
                            }
                    }
                }
                // Runs after every map holds this frame's values, so the base update sees current
                // readings.
                base.Update(gameTime);
            }
        }
    }
}
