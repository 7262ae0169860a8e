/*
 * Polls the mouse once per enabled update and delivers its readings to every registered map: a
 * position vector to move maps, the scroll wheel value as a double to scroll maps, and a pressed
 * or released state to button maps. MapAxis, MapButton and MapScrollWheel append to the shared
 * InputMaps list in call order, and Update visits the maps in that order. Each reading goes
 * through the map's parent entity as input event args, or straight to the map's handler when no
 * parent is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    public class MouseDevice : HumanInterfaceDevice
    {
        #region Properties
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MouseDevice" /> is locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsPositionLocked
        {
            // When set, Update reports movement relative to the back buffer centre and moves the
            // cursor back to the centre each frame.
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseDevice"/> class.
        /// </summary>
        /// <param name="game"></param>
        public MouseDevice(Game game)
            : base(game)
        {
            InputDevice = InputDevice.Mouse;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Maps an axis of mouse movement.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="handler">The handler.</param>
        public void MapAxis(IEntity parentEntity, GenericEventHandler eventHandler)
        {
            InputMaps.Add(new MouseMoveMap(parentEntity, eventHandler));
        }

        /// <summary>
        /// Maps a mouse button.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="button">The button.</param>
        /// <param name="handler">The handler.</param>
        public void MapButton(IEntity parentEntity, MouseButton button, GenericEventHandler eventHandler)
        {
            InputMaps.Add(new MouseButtonMap(parentEntity, button, eventHandler));
        }


        /// <summary>
        /// Maps a scroll wheel.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="handler">The handler.</param>
        public void MapScrollWheel(IEntity parentEntity, GenericEventHandler eventHandler)
        {
            InputMaps.Add(new MouseScrollMap(parentEntity, eventHandler));
        }
        
        /// <summary>
        /// Picks the MouseState field for the requested button; a value outside the five listed
        /// cases reads as released.
        /// </summary>
        private ButtonState ResolveButtonState(MouseState state, MouseButton button)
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

            return ButtonState.Released;
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                MouseState state = Mouse.GetState();

                // These start as the absolute cursor position and become offsets from the centre
                // only when the position is locked.
                float posX = state.X;
                float posY = state.Y;

                if (IsPositionLocked)
                {
                    // Integer division gives the centre: an 800x600 back buffer yields an origin
                    // of (400, 300), so a cursor at (410, 290) reports (10, -10).
                    int originX = Game.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
                    int originY = Game.GraphicsDevice.PresentationParameters.BackBufferHeight / 2;

                    posX = posX - originX;
                    posY = posY - originY;

                    // Returning the cursor to the centre makes the next frame's offset equal to
                    // the movement since this frame, instead of a growing distance.
                    Mouse.SetPosition(originX, originY);
                }

                // Each map is tested against all three map kinds separately, and all of them read
                // the same MouseState snapshot taken above.
                foreach (IInputMap map in InputMaps)
                {
                    if (map is MouseMoveMap)
                    {
                        if (map.ParentEntity != null)
                        {
                            (map.ParentEntity as IInputProcessor).ProcessInput(new InputEventArgs(InputDevice, new Vector2(posX, posY), map.EventHandler));
                        }
                        else
                        {
                            map.EventHandler.Invoke(new Vector2(posX, posY));
                        }
                    }

                    if (map is MouseScrollMap)
                    {
                        if (map.ParentEntity != null)
                        {
                            (map.ParentEntity as IInputProcessor).ProcessInput(new InputEventArgs(InputDevice, (double)state.ScrollWheelValue, map.EventHandler));
                        }
                        else
                        {
                            // ScrollWheelValue is the cumulative wheel value held by the mouse
                            // state, passed on as is rather than as a per-frame change.
                            map.EventHandler.Invoke((double)state.ScrollWheelValue);
                        }
                    }

                    if (map is MouseButtonMap)
                    {
                        // Button maps get the resolved ButtonState on every enabled frame, not
                        // only when the button changes.
                        if (map.ParentEntity != null)
                        {
                            (map.ParentEntity as IInputProcessor).ProcessInput(new InputEventArgs(InputDevice, ResolveButtonState(state, (map as MouseButtonMap).Button), map.EventHandler));
                        }
                        else
                        {
                            map.EventHandler.Invoke(ResolveButtonState(state, (map as MouseButtonMap).Button));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
