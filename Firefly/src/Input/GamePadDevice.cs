/*
 * Tracks one gamepad across frames and dispatches its input maps. Each enabled Update moves
 * CurrentState to PreviousState, polls the pad, and rebuilds the lists of pressed buttons and
 * D-pad directions. It then hands every registered map whose input is pressed, released, held or
 * moved to that map's processor, and finally calls the base update. Button and D-pad queries go
 * through two resolver methods that map this code's enums onto the XNA state fields. Thumbstick
 * and trigger properties read the two states directly. Every Was and Delta query therefore
 * compares the last two polls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    public class GamePadDevice : HumanInterfaceDevice<GamePadState>
    {
        #region Properties

        public PlayerIndex PlayerIndex { get; private set; } 

        #region Button

        /// <summary>
        /// A fresh list is built on every update, and the old list moves to PreviousButtonsPressed
        /// unchanged. A list a caller already holds is therefore never modified afterwards.
        /// </summary>
        public List<GamePadButton> CurrentButtonsPressed { get; private set; }

        public List<GamePadButton> PreviousButtonsPressed { get; private set; }

        #endregion

        #region DPad

        public List<GamePadDPadButton> CurrentDPadButtonsPressed { get; private set; }

        public List<GamePadDPadButton> PreviousDPadButtonsPressed { get; private set; }
        #endregion

        #region Thumbstick

        public Vector2 CurrentLeftThumbStickPosition
        {
            get { return new Vector2(CurrentState.ThumbSticks.Left.X, CurrentState.ThumbSticks.Left.Y); }
        }

        public Vector2 PreviousLeftThumbStickPosition
        {
            get { return new Vector2(PreviousState.ThumbSticks.Left.X, PreviousState.ThumbSticks.Left.Y); }
        }

        /// <summary>
        /// Change since the previous poll. For example, with X at 0.2 before and 0.5 now, X is 0.3.
        /// </summary>
        public Vector2 LeftThumbStickPositionDelta
        {
            get
            {
                return new Vector2(CurrentState.ThumbSticks.Left.X - PreviousState.ThumbSticks.Left.X,
                                   CurrentState.ThumbSticks.Left.Y - PreviousState.ThumbSticks.Left.Y);
            }
        }

        public Vector2 CurrentRightThumbStickPosition
        {
            get { return new Vector2(CurrentState.ThumbSticks.Right.X, CurrentState.ThumbSticks.Right.Y); }
        }

        public Vector2 PreviousRightThumbStickPosition
        {
            get { return new Vector2(PreviousState.ThumbSticks.Right.X, PreviousState.ThumbSticks.Right.Y); }
        }

        public Vector2 RightThumbStickPositionDelta
        {
            get
            {
                return new Vector2(CurrentState.ThumbSticks.Right.X - PreviousState.ThumbSticks.Right.X,
                                   CurrentState.ThumbSticks.Right.Y - PreviousState.ThumbSticks.Right.Y);
            }
        }

        #endregion

        #region Trigger

        public float CurrentLeftTriggerPosition
        {
            get { return CurrentState.Triggers.Left; }
        }

        public float PreviousLeftTriggerPosition
        {
            get { return PreviousState.Triggers.Left; }
        }

        /// <summary>
        /// Triggers range from 0 to 1, so this delta lies between -1 and 1.
        /// </summary>
        public float LeftTriggerPositionDelta
        {
            get { return CurrentState.Triggers.Left - PreviousState.Triggers.Left; }
        }

        public float CurrentRightTriggerPosition
        {
            get { return CurrentState.Triggers.Right; }
        }

        public float PreviousRightTriggerPosition
        {
            get { return PreviousState.Triggers.Right; }
        }

        public float RightTriggerPositionDelta
        {
            get { return CurrentState.Triggers.Right - PreviousState.Triggers.Right; }
        }

        #endregion

        #endregion

        #region Constructors

        public GamePadDevice(PlayerIndex playerIndex)
        {
            // The pad is polled once here. PreviousState keeps its default until the first Update.
            DeviceType = HIDType.GamePad;
            PlayerIndex = playerIndex;
            CurrentButtonsPressed = new List<GamePadButton>();
            PreviousButtonsPressed = new List<GamePadButton>();
            CurrentDPadButtonsPressed = new List<GamePadDPadButton>();
            PreviousDPadButtonsPressed = new List<GamePadDPadButton>();
            // The device is polled once here so the pressed lists are filled before the first
            // Update, which takes this state as the previous one.
            CurrentState = GamePad.GetState(PlayerIndex);
            UpdateButtons();
            UpdateDPadButtons();
        }

        #endregion

        #region Button Methods

        public bool IsButtonUp(GamePadButton button)
        {
            // A button the resolver does not know maps to Released, so it always counts as up.
            if (ResolveButtonState(CurrentState, button) != ButtonState.Released)
                return false;
            
            return true;
        }

        public bool WasButtonUp(GamePadButton button)
        {
            if (ResolveButtonState(PreviousState, button) != ButtonState.Released)
                return false;
            
            return true;
        }

        public bool IsButtonDown(GamePadButton button)
        {
            if (ResolveButtonState(CurrentState, button) != ButtonState.Pressed)
                return false;
            
            return true;
        }

        public bool WasButtonDown(GamePadButton button)
        {
            if (ResolveButtonState(PreviousState, button) != ButtonState.Pressed)
                return false;
            
            return true;
        }

        /// <summary>
        /// True only on the poll where the button goes from released to pressed. WasButtonReleased
        /// is true for the opposite change, and WasButtonHeld is true while the button is pressed
        /// in both polls.
        /// </summary>
        public bool WasButtonPressed(GamePadButton button)
        {
            if (!WasButtonUp(button) || !IsButtonDown(button))
                return false;
            
            return true;
        }

        public bool WasButtonReleased(GamePadButton button)
        {
            if (!WasButtonDown(button) || !IsButtonUp(button))
                return false;
            
            return true;
        }

        public bool WasButtonHeld(GamePadButton button)
        {
            if (!WasButtonDown(button) || !IsButtonDown(button))
                return false;
            
            return true;
        }

        #endregion

        #region DPad Methods

        public bool IsDPadButtonUp(GamePadDPadButton button)
        {
            if (ResolveDPadState(CurrentState, button) != ButtonState.Released)
                return false;
            
            return true;
        }

        public bool WasDPadButtonUp(GamePadDPadButton button)
        {
            if (ResolveDPadState(PreviousState, button) != ButtonState.Released)
                return false;
            
            return true;
        }

        public bool IsDPadButtonDown(GamePadDPadButton button)
        {
            if (ResolveDPadState(CurrentState, button) != ButtonState.Pressed)
                return false;
            
            return true;
        }

        public bool WasDPadButtonDown(GamePadDPadButton button)
        {
            if (ResolveDPadState(PreviousState, button) != ButtonState.Pressed)
                return false;
            
            return true;
        }

        /// <summary>
        /// Works the same as the button versions, but over the four D-pad directions.
        /// </summary>
        public bool WasDPadButtonPressed(GamePadDPadButton button)
        {
            if (!WasDPadButtonUp(button) || !IsDPadButtonDown(button))
                return false;
            
            return true;
        }

        public bool WasDPadButtonReleased(GamePadDPadButton button)
        {
            if (!WasDPadButtonDown(button) || !IsDPadButtonUp(button))
                return false;
            
            return true;
        }

        public bool WasDPadButtonHeld(GamePadDPadButton button)
        {
            if (!WasDPadButtonDown(button) || !IsDPadButtonDown(button))
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Enum values outside the eleven listed cases resolve to Released, so they never appear in
        /// CurrentButtonsPressed and never read as down.
        /// </summary>
        private static ButtonState ResolveButtonState(GamePadState state, GamePadButton button)
        {
            var buttons = state.Buttons;

            switch (button)
            {
                case GamePadButton.A:
                    return buttons.A;

                case GamePadButton.B:
                    return buttons.B;

                case GamePadButton.Back:
                    return buttons.Back;

                case GamePadButton.LeftShoulder:
                    return buttons.LeftShoulder;

                case GamePadButton.LeftStick:
                    return buttons.LeftStick;

                case GamePadButton.RightShoulder:
                    return buttons.RightShoulder;

                case GamePadButton.RightStick:
                    return buttons.RightStick;

                case GamePadButton.Start:
                    return buttons.Start;

                case GamePadButton.X:
                    return buttons.X;

                case GamePadButton.Y:
                    return buttons.Y;

                case GamePadButton.BigButton:
                    return buttons.BigButton;

                default:
                    return ButtonState.Released;
            }
        }

        /// <summary>
        /// Any value other than the four directions resolves to Released.
        /// </summary>
        private static ButtonState ResolveDPadState(GamePadState state, GamePadDPadButton button)
        {
            var dPad = state.DPad;

            switch (button)
            {
                case GamePadDPadButton.Down:
                    return dPad.Down;

                case GamePadDPadButton.Left:
                    return dPad.Left;

                case GamePadDPadButton.Right:
                    return dPad.Right;

                case GamePadDPadButton.Up:
                    return dPad.Up;

                default:
                    return ButtonState.Released;
            }
        }

        /// <summary>
        /// Must run after CurrentState is refreshed. Otherwise the current list would repeat the
        /// last poll. Buttons are added in Enum.GetValues order.
        /// </summary>
        private void UpdateButtons()
        {
            PreviousButtonsPressed = CurrentButtonsPressed;
            CurrentButtonsPressed = new List<GamePadButton>();

            foreach (GamePadButton value in Enum.GetValues(typeof(GamePadButton)))
            {
                if (ResolveButtonState(CurrentState, value) == ButtonState.Pressed)
                    CurrentButtonsPressed.Add(value);
            }
        }

        private void UpdateDPadButtons()
        {
            PreviousDPadButtonsPressed = CurrentDPadButtonsPressed;
            CurrentDPadButtonsPressed = new List<GamePadDPadButton>();

            foreach (GamePadDPadButton value in Enum.GetValues(typeof(GamePadDPadButton)))
            {
                if (ResolveDPadState(CurrentState, value) == ButtonState.Pressed)
                    CurrentDPadButtonsPressed.Add(value);
            }
        }

        /// <summary>
        /// When Enabled is false, nothing is polled and both states stay frozen. Was and Delta
        /// queries then keep returning the comparison from the last enabled update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // The last state becomes the previous one here, not after the maps, so every Was
                // and Delta query, during this update or after it, compares it with the new one.
                PreviousState = CurrentState;
                CurrentState = GamePad.GetState(PlayerIndex);
                UpdateButtons();
                UpdateDPadButtons();

                foreach (var value in InputMaps)
                {
                    switch (value.MapType)
                    {
                        case MapType.GamePadButtonMap:
                            // Relies on each map's MapType matching its class; on a mismatch, the
                            // as cast yields null.
                            var buttonMap = value as GamePadButtonMap;

                            // The processor runs on the press, on the release, and on every update
                            // while the button is held. It does not run for a button that stays
                            // up.
                            if (buttonMap.WasMapPressed || buttonMap.WasMapReleased || buttonMap.WasMapHeld)
                            {
                                buttonMap.Processor.ProcessButtonMap(buttonMap);
                            }

                            break;

                        case MapType.GamePadDPadMap:
                            var dPadMap = value as GamePadDPadMap;

                            if (dPadMap.WasMapPressed || dPadMap.WasMapReleased || dPadMap.WasMapHeld)
                            {
                                dPadMap.Processor.ProcessDPadMap(dPadMap);
                            }

                            break;

                        case MapType.GamePadThumbStickMap:
                            var thumbStickMap = value as GamePadThumbStickMap;

                            // The processor runs only when the stick moved since the last poll. A
                            // stick held still off-center, for example at (0.7, 0) in both polls,
                            // is not reported again.
                            if (thumbStickMap.PositionDelta != Vector2.Zero)
                            {
                                thumbStickMap.Processor.ProcessThumbStickMap(thumbStickMap);
                            }

                            break;

                        case MapType.GamePadTriggerMap:
                            var triggerMap = value as GamePadTriggerMap;

                            // The trigger is handled the same way: an unchanged position, even
                            // while held down, skips the processor.
                            if (triggerMap.PositionDelta != 0.0f)
                            {
                                triggerMap.Processor.ProcessTriggerMap(triggerMap);
                            }

                            break;
                    }
                }
                        

                // Runs after the maps and only when the device is enabled.
                base.Update(gameTime);
            }
        }
    }
}
