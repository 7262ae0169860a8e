using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    /// <summary>
    /// Represents the Keyboard Human Interface Device (HID) for Keyboard and mouse input
    /// <para name="Note: A GamePad can also be mapped with the keyboard with some success, however key combinations may not always work">Note: A GamePad can also be mapped with the keyboard with some success, however key combinations may not always work</para>
    /// </summary>
    public class KeyboardDevice : HumanInterfaceDevice
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="game"></param>
        public KeyboardDevice(Game game)
        {
            Initialize(game);
            DeviceType = HIDType.Keyboard;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Maps a key for the Keyboard HID
        /// </summary>
        /// <param name="key">The key to trigger the input</param>
        /// <param name="binding">The Entity Manager property setting path ex. "Camera.MoveRelative.X"</param>
        /// <returns></returns>
        public IInputMap MapKey(Keys key, string binding)
        {
            // InputMaps must hold only KeyMap entries. Update casts every entry to KeyMap in its
            // foreach, so any other map type throws InvalidCastException.
            IInputMap map = new KeyMap(key, binding);
            this.InputMaps.Add(map);
            return map;
        }

        /// <summary>
        /// Updates the KeyboardDevice
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Check for active state
            if (Enabled)
            {
                // Get keyboard state
                KeyboardState keyboard = Microsoft.Xna.Framework.Input.Keyboard.GetState();

                // Loop through input maps
                foreach (KeyMap km in this.InputMaps)
                {
					(km.State as IFireflyButtonState).Update(gameTime, keyboard.IsKeyDown(km.Key));
                }
                // Every key state is updated from one keyboard snapshot before this runs. Nothing
                // runs at all while the device is disabled.
                base.Update(gameTime);
            }
        }
        #endregion
    }
}
