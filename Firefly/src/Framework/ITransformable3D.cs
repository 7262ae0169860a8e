/*
 * Describes step-wise 3D movement and rotation: six directional moves and four turns, each taking
 * its own amount, alongside stored step, delta and clamp settings and a combined rotate by a
 * vector.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    public interface ITransformable3D
    {
        float TranslationStep { get; set; }
        float RotationClamp { get; set; }
        float RotationDelta { get; set; }

        void MoveForward(float step);
        void MoveBackward(float step);
        void MoveUp(float step);
        void MoveDown(float step);
        void MoveLeft(float step);
        void MoveRight(float step);

        void RotateLeft(float delta);
        void RotateRight(float delta);
        void RotateUp(float delta);
        void RotateDown(float delta);

        void Rotate(Vector3 delta);
    }
}
