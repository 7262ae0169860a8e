/*
 * Describes 3D placement with rotation given both as Euler angles and as a matrix, plus a
 * read-only bounding box.
 */
using Microsoft.Xna.Framework;
namespace Firefly.Framework
{
    public interface ISpatial3D
    {
        Vector3 Position { get; set; }
        Vector3 EulerRotation { get; set; }
        Matrix Rotation { get; set; }
        Vector3 Scale { get; set; }
        BoundingBox BoundingBox { get; }

        void SetPosition(float x, float y, float z);
    }
}
