using Firefly.Components.Cameras;
using Microsoft.Xna.Framework;

namespace QuadTerrain
{
    /// <summary>
    /// The viewer's camera. Updatecamera turns it by yaw and pitch and builds the view looking
    /// along cameraDirection and the projection for aspectRatio. As a CameraBase it gives the
    /// terrain its position and frustum.
    /// </summary>
    public class Camera : CameraBase
    {
        public float aspectRatio = 4f / 3f;

        public Camera()
        {
            FieldOfView = 45.0f;
            NearClipPlane = 1.0f;
            FarClipPlane = 20000;
        }

        public Vector3 cameraPosition
        {
            get { return Position; }
            set { Position = value; }
        }

        public Vector3 cameraDirection { get { return Forward; } }
        public Matrix camRotMatrix { get { return RotationMatrix; } }
        public Matrix viewMatrix { get { return ViewMatrix; } }
        public Matrix projectionMatrix { get { return ProjectionMatrix; } }

        public void Updatecamera()
        {
            UpdateMatrices(aspectRatio);
        }
    }
}
