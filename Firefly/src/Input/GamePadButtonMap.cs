/*
 * Treats several gamepad buttons as one unit and reports whether the set is up, down, newly
 * pressed, newly released or held. Each status property loops over MappedButtons and asks the base
 * class's Device for each button's current or previous state. The results therefore depend on the
 * device having been updated for the frame. The constructor copies the button array and passes the
 * device, processor and action name to the InputMap base.
 */
using System.Collections.Generic;

using Firefly.Framework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    /// <summary>
    /// Gamepad button map.
    /// </summary>
    public class GamePadButtonMap : InputMap<GamePadDevice, IGamePadButtonMapProcessor>
    {
        #region properties {Mappings}

        /// <summary>
        /// With an empty list, IsMapDown and WasMapHeld are true and the other three properties are
        /// false.
        /// </summary>
        public List<GamePadButton> MappedButtons { get; protected set; }

        #endregion

        #region properties  {Map Status}

        /// <summary>
        /// True as soon as any one button is up, so with A and B mapped, releasing only B already
        /// makes the map up.
        /// </summary>
        public bool IsMapUp
        {
            get
            {
                bool up = false;
                foreach (GamePadButton button in MappedButtons)
                {
                    if (Device.IsButtonUp(button))
                    {
                        up = true;
                    }
                }

                return up;
            }
        }

        /// <summary>
        /// True only when no mapped button is up, that is, every button is pressed at once.
        /// </summary>
        public bool IsMapDown
        {
            get
            {
                bool down = true;
                foreach (GamePadButton button in MappedButtons)
                {
                    if (Device.IsButtonUp(button))
                    {
                        down = false;
                    }
                }

                return down;
            }
        }

        /// <summary>
        /// Needs at least one button that was up before and all buttons down now. Pressing A and
        /// later B fires once, on the frame B goes down.
        /// </summary>
        public bool WasMapPressed
        {
            get
            {
                bool pressed = false;
                foreach (GamePadButton button in MappedButtons)
                {
                    if (Device.WasButtonUp(button))
                    {
                        pressed = true;
                    }
                }

                if (!pressed || !IsMapDown)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True when no button was up before and at least one is up now.
        /// </summary>
        public bool WasMapReleased
        {
            get
            {
                bool released = true;
                foreach (GamePadButton button in MappedButtons)
                {
                    if (Device.WasButtonUp(button))
                    {
                        released = false;
                    }
                }

                if (!released || !IsMapUp)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// All buttons were down before and are down now, so the first frame of a press belongs to
        /// WasMapPressed instead.
        /// </summary>
        public bool WasMapHeld
        {
            get
            {
                bool held = true;
                foreach (GamePadButton button in MappedButtons)
                {
                    if (Device.WasButtonUp(button))
                    {
                        held = false;
                    }
                }

                if (!held || !IsMapDown)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region constructor

        public GamePadButtonMap(GamePadDevice device, GamePadButton[] mappedButtons, IGamePadButtonMapProcessor processor) 
            : this(device, mappedButtons, processor, string.Empty)
        {
        }

        public GamePadButtonMap(GamePadDevice device, GamePadButton[] mappedButtons, IGamePadButtonMapProcessor processor, string action)
            : base(device, MapType.GamePadButtonMap, processor, action)
        {
            // The list is a fresh copy, so later changes to the caller's array do not reach the
            // map.
            MappedButtons = new List<GamePadButton>();
            for (int i = 0; i < mappedButtons.Length; i++)
            {
                MappedButtons.Add(mappedButtons[i]);
            }
        }

        #endregion
    }
}
