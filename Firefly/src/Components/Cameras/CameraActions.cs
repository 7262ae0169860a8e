/*
 * Defines string constants naming camera movement and rotation actions, where each value equals
 * its constant's name, so callers can name an action by a compile-time constant rather than
 * repeating the literal text.
 */
namespace Firefly.Components.Cameras
{
    /// <summary>
    /// Provides names of common camera movement and rotation actions
    /// </summary>
    public struct CameraActions
    {
        #region Fields

        /// <summary>
        /// Values are plain strings, so comparing them with string equality is case-sensitive.
        /// </summary>
        public const string MoveForward = "MoveForward";
        public const string MoveBackward = "MoveBackward";
        public const string MoveUp = "MoveUp";
        public const string MoveDown = "MoveDown";
        public const string MoveLeft = "MoveLeft";
        public const string MoveRight = "MoveRight";
        public const string RotateUp = "RotateUp";
        public const string RotateDown = "RotateDown";
        public const string RotateLeft = "RotateLeft";
        public const string RotateRight = "RotateRight";
        public const string Rotate = "Rotate";

        #endregion
    }
}
