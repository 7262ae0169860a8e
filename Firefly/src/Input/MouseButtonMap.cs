using System;
using System.Collections.Generic;
using Firefly.Framework;

namespace Firefly.Input
{
    /// <summary>
    /// Represents a mouse button input map
    /// </summary>
    public class MouseButtonMap : InputMap<MouseDevice, IMouseButtonMapProcessor>
    {
        /// <summary>
        /// Returns a list of Mouse Buttons in this map
        /// </summary>
        public List<MouseButton> MappedButtons { get; private set; }

        /// <summary>
        /// Returns whether or not any button in the map is in the KeyUp state
        /// </summary>
        public bool IsMapUp
        {
            // True if at least one mapped button is up; false for an empty map.
            get
            {
                bool value = false;
                foreach (var button in MappedButtons)
                    if (Device.IsButtonUp(button))
                        value = true;

                return value;
            }
        }

        /// <summary>
        /// Returns whether or not all keys in the map are in the KeyDown state
        /// </summary>
        public bool IsMapDown
        {
            // True only when no mapped button is up; an empty map counts as down.
            get
            {
                bool value = true;
                foreach (var button in MappedButtons)
                    if (Device.IsButtonUp(button))
                        value = false;

                return value;
            }
        }

        /// <summary>
        /// Returns whether or not all keys in the map switched from the KeyUp state to the KeyDown state
        /// </summary>
        public bool WasMapPressed
        {
            // Pressed means at least one button was up in the previous update and all are down
            // now.
            get
            {
                bool value = false;
                foreach (var button in MappedButtons)
                    if (Device.WasButtonUp(button))
                        value = true;

                if (value && IsMapDown)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns whether or not all keys in the map switched from the KeyDown state to the KeyUp state
        /// </summary>
        public bool WasMapReleased
        {
            // Released means no button was up in the previous update and at least one is up now.
            get
            {
                bool value = true;
                foreach (var button in MappedButtons)
                    if (Device.WasButtonUp(button))
                        value = false;

                if (value && IsMapUp)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns whether or not all keys in the map were in the KeyDown state in the previous update
        /// </summary>
        public bool WasMapHeld
        {
            // Held means all buttons were down in the previous update and all are still down; it
            // cannot hold in the same update as pressed.
            get
            {
                bool value = true;
                foreach (var button in MappedButtons)
                    if (Device.WasButtonUp(button))
                        value = false;

                if (value && IsMapDown)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Instantiates an instance of the MouseButtonMap class
        /// </summary>
        /// <param name="device">The device this map polls against</param>
        /// <param name="mappedButtons">The buttons this map looks at</param>
        /// <param name="processor">The processor which handles the key map</param>
        public MouseButtonMap(MouseDevice device, MouseButton[] mappedButtons, IMouseButtonMapProcessor processor)
            : this(device, mappedButtons, processor, String.Empty)
        {

        }

        /// <summary>
        /// Instantiates an instance of the MouseButtonMap class
        /// </summary>
        /// <param name="device">The device this map polls against</param>
        /// <param name="mappedButtons">The buttons this map looks at</param>
        /// <param name="processor">The processor which handles the key map</param>
        /// <param name="action">A string description of the action this map represents</param>
        public MouseButtonMap(MouseDevice device, MouseButton[] mappedButtons, IMouseButtonMapProcessor processor, string action)
            : base(device, Firefly.Input.MapType.MouseButtonMap, processor, action)
        {
            // The buttons are copied into a new list, so later changes to the given array do not
            // affect the map; a null array throws.
            MappedButtons = new List<MouseButton>();
            for (int i = 0; i < mappedButtons.Length; i++)
                MappedButtons.Add(mappedButtons[i]);
        }
    }
}
