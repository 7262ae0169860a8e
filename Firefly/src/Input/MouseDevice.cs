#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Firefly.Input
{
    /// <summary>
    /// A virtual mouse device for use in InputManager. 
    /// </summary>
    public class MouseDevice : HumanInterfaceDevice<MouseState>
    {
        //Properties
        public bool ResetAfterUpdate {get;set;}
        public List<MouseButton> CurrentButtonsPressed { get; private set;}
        public List<MouseButton> PreviousButtonsPressed { get; private set; }
        public Vector2 CurrentPosition { get { return new Vector2(CurrentState.X, CurrentState.Y); } }
        public Vector2 PreviousPosition { get { return new Vector2(PreviousState.X, PreviousState.Y); } }
        /// <summary>
        /// With ResetAfterUpdate the cursor is re-centred every update, so the previous position is
        /// meaningless and the delta is measured from the viewport centre instead. For an 800x600
        /// viewport the centre is (400, 300), and a cursor at (410, 295) gives a delta of (10, -5).
        /// </summary>
        public Vector2 PositionDelta
        {
            get
            {
                if (!ResetAfterUpdate)
                {
                    return new Vector2(CurrentPosition.X - PreviousState.X, CurrentPosition.Y - PreviousState.Y);
                }
                else
                {
                    //Calculate the delta by resolving how little the mouse moved.
                    Viewport v = Engine.Instance.GraphicsDevice.Viewport;
                    // Integer division truncates the centre, so an odd width of 801 gives 400;
                    // this must match the point Update warps the cursor to, or a still mouse would
                    // report a constant non-zero delta.
                    Vector2 center =  new Vector2(v.Width/2, Engine.Instance.GraphicsDevice.Viewport.Height/2); 
                    return new Vector2(CurrentPosition.X - center.X, CurrentPosition.Y - center.Y);
                }
            }
        }
        public int CurrentScrollPosition { get { return CurrentState.ScrollWheelValue; } }
        public int PreviousScrollPosition { get { return PreviousState.ScrollWheelValue; } }
        public int ScrollDelta { get { return CurrentState.ScrollWheelValue - PreviousState.ScrollWheelValue; } }

        /// <summary>
        /// Constructor for the MouseDevice.
        /// </summary>
        public MouseDevice() :
            base()
        {
            DeviceType = HIDType.Mouse;
            CurrentButtonsPressed = new List<MouseButton>();
            PreviousButtonsPressed = new List<MouseButton>();
            // The first state is read here so the first Update compares against a real snapshot
            // rather than a default state with the cursor at the origin.
            CurrentState = Mouse.GetState();
            UpdateButtons();

            //If we're resetting the position after every update, automagically set the mouse position
            //to the middle of the screen now to make sure the deltas are always 0 at the start.
            if (ResetAfterUpdate) {

                // Needs Engine.Instance.GraphicsDevice to exist, so the device must be created
                // after the engine's graphics device is ready.
                Viewport center = Engine.Instance.GraphicsDevice.Viewport;
                Mouse.SetPosition(center.Width/2, Engine.Instance.GraphicsDevice.Viewport.Height/2);
            }
        }


        //Button-specific evaluation.
        /// <summary>
        /// Determines whether the mouse button is not pressed.
        /// </summary>
        /// <returns>True if the button is not pressed.</returns>
        public bool IsButtonUp(MouseButton button) { return (ResolveButtonState(CurrentState, button) == ButtonState.Released); }
        
        /// <summary>
        /// Determines whether the mouse button was not pressed.
        /// </summary>
        /// <returns>True if the button was not pressed.</returns>
        public bool WasButtonUp(MouseButton button) { return (ResolveButtonState(PreviousState, button) == ButtonState.Released); }
        
        /// <summary>
        /// Determines whether the mouse button is pressed.
        /// </summary>
        /// <returns>True if the button is pressed.</returns>
        public bool IsButtonDown(MouseButton button) { return (ResolveButtonState(CurrentState, button) == ButtonState.Pressed); }
        
        /// <summary>
        /// Determines whether the mouse button was pressed.
        /// </summary>
        /// <returns>True if the button was pressed.</returns>
        public bool WasButtonDown(MouseButton button) { return (ResolveButtonState(PreviousState, button) == ButtonState.Pressed); }


        //Button Evaluations
        /// <summary>
        /// Determines whether the mouse button was pressed, 
        /// or in other words, whether the button was just pressed.
        /// </summary>
        /// <returns>True if the button is pressed and it was not.</returns>
        public bool WasButtonPressed(MouseButton button) { return (WasButtonUp(button) && IsButtonDown(button)); }
        
        /// <summary>
        /// Determines whether the mouse button was released, 
        /// or in other words, whether the button was just lifted.
        /// </summary>
        /// <returns>True if the button is not pressed and it was.</returns>
        public bool WasButtonReleased(MouseButton button) { return (WasButtonDown(button) && IsButtonUp(button)); }
        
        /// <summary>
        /// Determines whether the mouse button was pressed and is still pressed.
        /// </summary>
        /// <returns>True if it is being held.</returns>
        public bool WasButtonHeld(MouseButton button) { return (WasButtonDown(button) && IsButtonDown(button)); }
        
        /// <summary>
        /// Resolves the state of the specified mouse button in the given state.
        /// </summary>
        /// <param name="state">The mouse state.</param>
        /// <param name="button">The button to resolve the state of.</param>
        /// <returns>The state of the button.</returns>
        private ButtonState ResolveButtonState(MouseState state, MouseButton button)
        {
            switch (button)
            {
                //Standard
                case MouseButton.LeftButton: return state.LeftButton;
                case MouseButton.MiddleButton: return state.MiddleButton;
                case MouseButton.RightButton: return state.RightButton;
                case MouseButton.XButton1: return state.XButton1;
                case MouseButton.XButton2: return state.XButton2;

                // Values outside the five handled buttons read as released, so they never appear
                // in CurrentButtonsPressed and never count as pressed or held.
                default: return ButtonState.Released;
            }
        }

        private void UpdateButtons()
        {
            // A copy is taken before clearing, because clearing the same list would also empty the
            // previous set. Each update therefore allocates a new list.
            PreviousButtonsPressed = new List<MouseButton>(CurrentButtonsPressed);
            CurrentButtonsPressed.Clear();

            // Every MouseButton value is probed, so the list order follows the enum declaration
            // order, not the order the buttons were pressed.
            foreach (MouseButton value in Enum.GetValues(typeof(MouseButton)))
            {
                if (ResolveButtonState(CurrentState, value) == ButtonState.Pressed)
                {
                    CurrentButtonsPressed.Add(value);                 
                }
            }
        }

        /// <summary>
        /// Updates the state of the mouse and informs all registered maps
        /// if they are being triggered.
        /// </summary>
        /// <param name="gameTime">Engine timing values.</param>
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // The last state becomes the previous one, the first time the one read when the
                // device was made. Both stay until the next update.
                PreviousState = CurrentState;
                //Read the current mouse state.
                CurrentState = Mouse.GetState();
                UpdateButtons();

                // The warp happens after the state is read, so this update still sees the offset
                // from the centre. The next read then starts from the centre again.
                if (ResetAfterUpdate)
                {
                    //Put the cursor back in the middle of the screen.
                    Viewport v = Engine.Instance.GraphicsDevice.Viewport;
                    Mouse.SetPosition(v.Width / 2, Engine.Instance.GraphicsDevice.Viewport.Height / 2);
                }

                // Maps are checked after the buttons and state are refreshed, so the pressed,
                // released and delta tests compare this update with the last one.
                foreach (IInputMap map in InputMaps)
                {
                    switch (map.MapType)
                    {
                        case MapType.MouseAxisMap:
                            // The cast relies on MapType matching the concrete class; a mismatch
                            // gives null and fails on the following member access.
                            MouseAxisMap AxisMap = map as MouseAxisMap;

                            //No need to check unless our position is different.
                            if (AxisMap.PositionDelta != Vector2.Zero)
                            {
                                //Call the defined processor function. 
                                AxisMap.Processor.ProcessAxisMap(AxisMap);
                            }

                            break;

                        case MapType.MouseButtonMap:
                            MouseButtonMap ButtonMap = map as MouseButtonMap;

                            //For each listener, check and validate the update.                
                            if (ButtonMap.WasMapPressed || ButtonMap.WasMapReleased || ButtonMap.WasMapHeld)
                                ButtonMap.Processor.ProcessButtonMap(ButtonMap);

                            break;

                        case MapType.MouseScrollMap:
                            MouseScrollWheelMap ScrollMap = map as MouseScrollWheelMap;

                            if (ScrollMap.ScrollDelta != 0)
                            {
                                ScrollMap.Processor.ProcessScrollMap(ScrollMap);
                            }
                            break;
                    }

                }

                // The base update only runs while enabled, so a disabled device does no base
                // processing at all.
                base.Update(gameTime);
            }
        }
    }
}
