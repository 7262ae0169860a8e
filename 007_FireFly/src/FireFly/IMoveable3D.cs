using Microsoft.Xna.Framework;

namespace Firefly
{
    /// <summary>
    /// Denotes an object that can be moved in 3D space
    /// </summary>
    public interface IMoveable3D : ISpatial3D
    {
        Vector3 Forward { get; }
        Matrix RotationMatrix { get; }
        /// <summary>
        /// Distance applied per translation step by implementers.
        /// </summary>
        float TranslationStep { get; set; }
        /// <summary>
        /// Limit applied to rotation by implementers.
        /// </summary>
        float RotationClamp { get; set; }

        void TranslateForward(float value);
        void TranslateBackward(float value);
        void TranslateUp(float value);
        void TranslateDown(float value);
        void TranslateLeft(float value);
        void TranslateRight(float value);

        /// <summary>
        /// Takes a rotation for each axis as one vector.
        /// </summary>
        void Rotate(Vector3 value);
    }
}
