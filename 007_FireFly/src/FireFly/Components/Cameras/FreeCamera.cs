/*
 * Concrete CameraBase that simply applies the base defaults when constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components.Cameras
{
    public class FreeCamera : CameraBase
    {
        public FreeCamera(Game game)
        {
            Initialize(game);
        }
    }
}
