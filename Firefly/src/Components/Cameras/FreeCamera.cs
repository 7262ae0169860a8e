using Microsoft.Xna.Framework;
using Firefly.Framework;
using Firefly.Input;

namespace Firefly.Components.Cameras
{
    /// <summary>
    /// Represents a moveable camera
    /// </summary>
    public class FreeCamera : CameraBase
    {
        /// <summary>
        /// Instantiates an instance of the FreeCamera class
        /// </summary>
        public FreeCamera()
            : base()
        {

        }
    }
}
