using Microsoft.Xna.Framework.Input;

namespace Firefly.Components.Cameras
{
    /// <summary>
    /// Static structure of strings to define the input bindings to our camera
    /// </summary>
    public struct CameraInputBinding
    {
        /// <summary>
        /// These names must match the Binding strings on input maps for the camera to respond.
        /// </summary>
        public const string Forward = "Forward";
        public const string Backward = "Backward";
        public const string Up = "Up";
        public const string Down = "Down";
        public const string Left = "Left";
        public const string Right = "Right";
        public const string Rotate = "Rotate";
    }
}
