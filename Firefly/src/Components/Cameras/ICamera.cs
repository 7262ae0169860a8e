/*
 * Declares a camera as one reference that combines component lifecycle, view matrices, 3D
 * placement, step-wise movement, serialization and the keyboard, mouse and gamepad map-processor
 * roles. This lets one object be updated, positioned, driven by input maps and saved.
 */
using Firefly.Framework;
using Firefly.Input;
using Microsoft.Xna.Framework;

namespace Firefly.Components.Cameras
{
    public interface ICamera : IComponent,
          IHasViews,
          ISpatial3D,
          IKeyMapProcessor,
          IMouseMapProcessor,
          IMouseScrollWheelMapProcessor,
          IMouseButtonMapProcessor,
          IMouseAxisMapProcessor,
          IGamePadMapProcessor,
          IGamePadButtonMapProcessor,
          IGamePadDPadMapProcessor,
          IGamePadThumbStickMapProcessor,
          IGamePadTriggerMapProcessor,
          ITransformable3D,
          ISerializable
    {
        bool ResetOnRollover { get; set; }
        float Yaw { get; set; }
        float Pitch { get; set; }
        float Roll { get; set; }

        float NearClipPlane { get; set; }
        float FarClipPlane { get; set; }
        float FieldOfView { get; set; }

        /// <summary>
        /// Only getters here, so a caller changes the camera through the settable members above.
        /// </summary>
        BoundingFrustum BoundingFrustum { get; }
        Matrix ViewProjection { get; }
        Matrix WorldViewProjection { get; }
    }
}
