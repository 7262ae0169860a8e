using Microsoft.Xna.Framework;
using Firefly.Components.Cameras;

namespace FireFly.Cameras
{
    /// <summary>
    /// The free camera that the terrain viewer moves and turns.
    /// </summary>
    public class Camera : FreeCamera
    {
        public Camera(Game game)
            : base(game)
        {
        }
    }
}
