/*
 * Polls the keyboard once per enabled update and reports, for each key map registered through
 * MapKey, whether its key is down or up. A map with a parent entity sends the state through that
 * entity's ProcessInput, wrapped with the device kind and the map's handler. A map without a
 * parent entity invokes its handler directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    public class KeyboardDevice : HumanInterfaceDevice
    {
        public KeyboardDevice(Game game)
            : base(game)
        {
            InputDevice = InputDevice.Keyboard;
        }

        /// <summary>
        /// Maps a key.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="key">The key.</param>
        /// <param name="handler">The handler.</param>
        public void MapKey(IEntity parentEntity, Keys key, GenericEventHandler eventHandler)
        {
            InputMaps.Add(new KeyMap(parentEntity, key, eventHandler));
        }
        
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                KeyboardState state = Keyboard.GetState();

                // The foreach casts every entry to KeyMap, so only key maps may be placed in this
                // device's list; any other map type would throw here.
                foreach (KeyMap map in InputMaps)
                {
                    if (map.ParentEntity != null)
                    {
                        (map.ParentEntity as IInputProcessor).ProcessInput(new InputEventArgs(InputDevice, state.IsKeyDown(map.Key) ? KeyState.Down : KeyState.Up, map.EventHandler));
                    }
                    else
                    {
                        map.EventHandler.Invoke(state.IsKeyDown(map.Key) ? KeyState.Down : KeyState.Up);
                    }
                }
            }
        }
    }
}
