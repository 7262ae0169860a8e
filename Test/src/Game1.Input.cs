using FireFly.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Test
{
    public partial class Game1
    {
        /// <summary>
        /// Creates the input manager and binds the keys and the mouse to the handlers.
        /// </summary>
        private void InitializeInputManager()
        {
            _inputManager = new InputManager(this);

            // The moves come before LeftShift, whose handler then keeps the moved camera above
            // the ground in the same frame.
            _inputManager.Keyboard.MapKey(null, Keys.W, forwardAction_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.S, backwardAction_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.A, leftAction_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.D, rightAction_Invoked);

            _inputManager.Keyboard.MapKey(null, Keys.Escape, exitAction_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.Tab, toggleFillMode_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.LeftShift, shiftAction_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.OemMinus, minusAction_Invoked);
            _inputManager.Keyboard.MapKey(null, Keys.OemPlus, plusAction_Invoked);

            // The mouse reports its movement from the middle of the window, where it is put back
            // every frame.
            _inputManager.Mouse.IsPositionLocked = true;
            _inputManager.Mouse.MapAxis(null, rotateAction_Invoked);
        }

        #region Camera handlers

        void forwardAction_Invoked(object data)
        {
            MoveCamera(data, _camera.TranslateForward);
        }

        void backwardAction_Invoked(object data)
        {
            MoveCamera(data, _camera.TranslateBackward);
        }

        void leftAction_Invoked(object data)
        {
            MoveCamera(data, _camera.TranslateLeft);
        }

        void rightAction_Invoked(object data)
        {
            MoveCamera(data, _camera.TranslateRight);
        }

        /// <summary>
        /// Moves the camera one translation step while the key is down.
        /// </summary>
        void MoveCamera(object data, System.Action<float> move)
        {
            if ((data is KeyState) && ((KeyState)data == KeyState.Down))
                move(_camera.TranslationStep);
        }

        /// <summary>
        /// Turns the camera by the mouse movement since the last frame.
        /// </summary>
        void rotateAction_Invoked(object data)
        {
            if (data is Vector2)
            {
                Vector2 movement = (Vector2)data;
                _camera.Rotate(new Vector3(movement.X, movement.Y, 0));
            }
        }

        #endregion
    }
}
