/*
 * Binds a list of D-pad buttons on one gamepad to a processor and an optional action, and answers
 * combined queries over that list from the device's current and previous up states. Each property
 * rescans all mapped buttons on every read.
 */
using System.Collections.Generic;

namespace Firefly.Input
{
    public class GamePadDPadMap : InputMap<GamePadDevice, IGamePadDPadMapProcessor>
    {
        #region Fields
        #endregion
        #region Constructors

        public GamePadDPadMap(GamePadDevice device, GamePadDPadButton[] mappedButtons, IGamePadDPadMapProcessor processor)
            : this(device, mappedButtons, processor, string.Empty)
        {
        }
        public GamePadDPadMap(GamePadDevice device, GamePadDPadButton[] mappedButtons, IGamePadDPadMapProcessor processor, string action)
            : base(device, MapType.GamePadDPadMap, processor, action)
        {
            // The array is copied into a new list, so later edits to the caller's array do not
            // change the map; a null array throws when Length is read.
            MappedButtons = new List<GamePadDPadButton>();
            for (int i = 0; i < mappedButtons.Length; i++)
            {
                MappedButtons.Add(mappedButtons[i]);
            }
        }
        #endregion
        #region Properties
        public List<GamePadDPadButton> MappedButtons
        {
            get;
            private set;
        }
        public bool IsMapUp
        {
            get
            {
                // Despite the local's name, the result is true when any mapped button is currently
                // up; an empty list gives false.
                bool isButtonDown = false;
                foreach (GamePadDPadButton button in MappedButtons)
                {

                    if (Device.IsDPadButtonUp(button)) { isButtonDown = true; }
                }
                return isButtonDown;
            }
        }
        public bool IsMapDown
        {
            get
            {
                // True only when no mapped button is up, so all are down; an empty list gives
                // true.
                bool isButtonUp = true;
                foreach (GamePadDPadButton button in MappedButtons)
                {

                    if (Device.IsDPadButtonUp(button)) { isButtonUp = false; }
                }
                return isButtonUp;
            }
        }
        /// <summary>
        /// Returns true when all the mapped buttons are down and at least one of them was up before.
        /// </summary>
        public bool WasMapPressed
        {
            get
            {

                bool wasButtonUp = false;
                foreach (GamePadDPadButton button in MappedButtons)
                {
                    if (Device.WasDPadButtonUp(button)) { wasButtonUp = true; }
                }
                // Example with Up and Left mapped: Up was up and Left was down before, both are
                // down now, so the result is true.
                if (!wasButtonUp || !IsMapDown) { return false; }
                return true;
            }
        }
        /// <summary>
        /// Returns true when all the mapped buttons were down before and at least one of them is up now.
        /// </summary>
        public bool WasMapReleased
        {
            get
            {
                bool wasButtonUp = true;
                foreach (GamePadDPadButton button in MappedButtons)
                {
                    if (Device.WasDPadButtonUp(button)) { wasButtonUp = false; }
                }
                // An empty list gives false here, since IsMapUp is false for it.
                if (!wasButtonUp || !IsMapUp) { return false; }
                return true;
            }
        }
        public bool WasMapHeld
        {
            get
            {
                // True when every mapped button was down before and is down now; an empty list
                // gives true.
                bool wasButtonUp = true;
                foreach (GamePadDPadButton button in MappedButtons)
                {
                    if (Device.WasDPadButtonUp(button)) { wasButtonUp = false; }
                }
                if (!wasButtonUp || !IsMapDown) { return false; }
                return true;
            }
        }
        #endregion
    }
}
