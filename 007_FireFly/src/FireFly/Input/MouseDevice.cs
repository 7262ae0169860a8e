using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    /// <summary>
    /// Represents the Mouse Human Interface Device (HID) for keyboard and mouse input
    /// </summary>
    public class MouseDevice : HumanInterfaceDevice
    {
        #region Properties
        /// <summary>
        /// The locked mouse attribute
        /// </summary>
        public bool IsLocked { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="game"></param>
        public MouseDevice(Game game)
        {
            Initialize(game);
            DeviceType = HIDType.Mouse;
        }
        #endregion 

        #region Methods
        /// <summary>
        /// Maps the mouse axis to a binding
        /// </summary>
        /// <param name="binding">The binding to trigger the input state</param>
        /// <returns></returns>
        public IInputMap MapAxis(string binding)
        {
            // Each call adds a new map. Mapping the same binding twice gives two maps, and both
            // are updated every frame.
            IInputMap map = new MouseAxisMap(binding);
            this.InputMaps.Add(map);
            return map;
        }

        /// <summary>
        /// Maps a button to a key
        /// </summary>
        /// <param name="button">The button to poll the value from</param>
        /// <param name="binding">The binding to trigger the input state</param>
        /// <returns></returns>
        public IInputMap MapButton(MouseButton button, string binding)
        {
            IInputMap map = new MouseButtonMap(button, binding);
            this.InputMaps.Add(map);
            return map;
        }

        /// <summary>
        /// Maps the mouse scroll wheel to a key
        /// </summary>
        /// <param name="binding">The binding to trigger the input state</param>
        public IInputMap MapScrollWheel(string binding)
        {
            IInputMap map = new MouseScrollMap(binding);
            this.InputMaps.Add(map);
            return map;
        }

        /// <summary>
        /// Button values not listed here read as Released, so a map for such a value never reports
        /// a press.
        /// </summary>
        private static ButtonState ResolveButtonState(MouseState state, MouseButton button)
        {
            switch (button)
            {
                case MouseButton.LeftButton:
                    return state.LeftButton;
                case MouseButton.MiddleButton:
                    return state.MiddleButton;
                case MouseButton.RightButton:
                    return state.RightButton;
                case MouseButton.XButton1:
                    return state.XButton1;
                case MouseButton.XButton2:
                    return state.XButton2;
            }

            // Default state
            return ButtonState.Released;
        }

        /// <summary>
        /// Updates mouse input
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Check to see if mouse is enabled
            if (Enabled)
            {
                // Get mouse state
                MouseState mouse = Microsoft.Xna.Framework.Input.Mouse.GetState();

                // When unlocked, these are absolute window coordinates. When locked, they become
                // offsets from the back buffer centre. For example, on a 1280x720 buffer the
                // centre is (640,360), so a cursor at (650,355) gives (10,-5).
                float x = mouse.X;
                float y = mouse.Y;
                int centerX, centerY;
                // If locking mouse position, lock position
                if (IsLocked)
                {
                    // Get center of viewport
                    centerX = this.Game.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
                    centerY = this.Game.GraphicsDevice.PresentationParameters.BackBufferHeight / 2;

                    // Get mouse distance from center
                    x -= centerX;
                    y -= centerY;

                    // Reset the mouse to the center
                    Microsoft.Xna.Framework.Input.Mouse.SetPosition(centerX, centerY);
                }

                // Loop through input maps
                foreach (IInputMap im in this.InputMaps)
                {
                    // Assign input states
                    switch (im.MappingType)
                    {
                        case MapType.MouseAxisMap:
							(im.State as IFireflyVector2State).Value = new Vector2(x, y);
                            break;
                        case MapType.MouseScrollMap:
                            (im.State as IFireflyFloatState).Value = mouse.ScrollWheelValue;
                            break;
                        case MapType.MouseButtonMap:
                            bool isDown = false;
                            switch (ResolveButtonState(mouse, (im as MouseButtonMap).Button))
                            {
                                case ButtonState.Pressed:
                                    isDown = true;
                                    break;
                                case ButtonState.Released:
                                    isDown = false;
                                    break;
                            }
							(im.State as IFireflyButtonState).Update(gameTime, isDown);

                            break;
                    }
                }

                // Called only after every map's state has been written for this frame, and skipped
                // entirely when the device is disabled.
                base.Update(gameTime);
            }
        }
        #endregion
    }
}
