using Firefly.Input;
using Microsoft.Xna.Framework;

namespace Firefly.Components.Cameras
{
    /// <summary>
    /// Inherit when you need a object that is both a moveable 3D object and receptor to input. The camera sits
    /// on top of the input maps defined in <see cref="IHumanInterfaceDevice"/>
    /// </summary>
    public interface ICamera : IFireflyComponent, IMoveable3D, IInputProcessor
    {
        float Yaw { get; set; }
        float Pitch { get; set; }
        float Roll { get; set; }
        Matrix ProjectionMatrix { get; }
        Matrix ViewMatrix { get; }
        Matrix WorldViewMatrix { get; }
        float NearClipPlane { get; set; }
        /// <summary>
        /// Unlike the near plane, the far plane is an integer distance.
        /// </summary>
        int FarClipPlane { get; set; }
        float FieldOfView { get; set; }
        /// <summary>
        /// Derived from the view and projection matrices and used for culling.
        /// </summary>
        BoundingFrustum BoundingFrustum { get; }
    }
}
