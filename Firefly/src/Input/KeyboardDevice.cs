using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Firefly.Collections;

namespace Firefly.Input
{
    /// <summary>
    /// Represents a physical HID KeyboardDevice
    /// </summary>
    public class KeyboardDevice : HumanInterfaceDevice<KeyboardState>
    {
        /// <summary>
        /// A list of Keys pressed in the current <see cref="KeyboardState"/>
        /// </summary>
        public List<Keys> CurrentKeysPressed
        {
            // Each read builds a new list from the state, so callers may change it without
            // affecting the device.
            get { return CurrentState.GetPressedKeys().ToList(); }
        }

        /// <summary>
        /// A list of Keys pressed in the previous <see cref="KeyboardState"/>
        /// </summary>
        public List<Keys> PreviousKeysPressed
        {
            get { return PreviousState.GetPressedKeys().ToList(); }
        }

        /// <summary>
        /// Instantiates an instance of the KeyboardDevice class
        /// </summary>
        public KeyboardDevice()
            : base()
        {
            DeviceType = HIDType.Keyboard;
            // Only the current state is read here; the first update takes it as the previous
            // state.
            CurrentState = Keyboard.GetState();
        }

        /// <summary>
        /// Returns whether or not the supplied key is currently in the keyup state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool IsKeyUp(Keys key)
        {
            return CurrentState.IsKeyUp(key);
        }

        /// <summary>
        /// Returns whether or not the supplied key was in the keyup state in the previous state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool WasKeyUp(Keys key)
        {
            return PreviousState.IsKeyUp(key);
        }

        /// <summary>
        /// Returns whether or not the supplied key is currently in the keydown state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool IsKeyDown(Keys key)
        {
            return CurrentState.IsKeyDown(key);
        }

        /// <summary>
        /// Returns whether or not the supplied key was in the keydown state in the previous state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool WasKeyDown(Keys key)
        {
            return PreviousState.IsKeyDown(key);
        }

        /// <summary>
        /// Returns whether or not the supplied key was in the keyup state in the previous state and down in the current state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool WasKeyPressed(Keys key)
        {
            // True only on the single update where the key goes from up to down, so holding a key
            // fires this once.
            if (PreviousState.IsKeyUp(key) && CurrentState.IsKeyDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// Returns whether or not the supplied key was in the keydown state in the previous state and up in the current state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool WasKeyReleased(Keys key)
        {
            // True only on the update where the key goes from down to up.
            if (PreviousState.IsKeyDown(key) && CurrentState.IsKeyUp(key))
                return true;

            return false;
        }

        /// <summary>
        /// Returns whether or not the supplied key was in the keydown state in both the current and previous state
        /// </summary>
        /// <param name="key">The key to poll against</param>
        /// <returns></returns>
        public bool WasKeyHeld(Keys key)
        {
            // True on every update after the first while the key stays down, including the update
            // right after it was pressed.
            if (PreviousState.IsKeyDown(key) && CurrentState.IsKeyDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// Updates the keyboard device
        /// </summary>
        /// <param name="gameTime">A Gametime object that contains information about the applications current game time</param>
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // The last state becomes the previous one as the new state is read, before the maps
                // are tested, because the maps compare current against previous state. Both stay
                // until the next update, so queries after it see this update's edges too.
                PreviousState = CurrentState;
                CurrentState = Keyboard.GetState();
                
                foreach (var map in InputMaps)
                {
                    // Every registered map is cast to KeyMap; a map of any other type gives null
                    // and the next line throws.
                    var keyMap = map as KeyMap;
                    // The processor is called at most once per update even when more than one
                    // condition holds.
                    if (keyMap.WasMapPressed || keyMap.WasMapReleased || keyMap.WasMapHeld)
                    {
                        keyMap.Processor.ProcessKeyMap(keyMap);
                    }
                }

                base.Update(gameTime);
            }
        }
    }
}
