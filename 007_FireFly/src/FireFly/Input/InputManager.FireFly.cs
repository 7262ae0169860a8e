using Microsoft.Xna.Framework;

namespace FireFly.Input
{
    /// <summary>
    /// Holds the keyboard and the mouse; Update polls both, which calls the handlers mapped on
    /// them.
    /// </summary>
    public class InputManager
    {
        public InputManager(Game game)
        {
            Keyboard = new KeyboardDevice(game);
            Mouse = new MouseDevice(game);
        }

        public KeyboardDevice Keyboard { get; private set; }
        public MouseDevice Mouse { get; private set; }

        public void Update(GameTime gameTime)
        {
            Keyboard.Update(gameTime);
            Mouse.Update(gameTime);
        }
    }
}
