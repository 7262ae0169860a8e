namespace Firefly.Components.Cameras
{
    /// <summary>
    /// Represents an object that is associated with a specific camera
    /// </summary>
    public interface IHasCamera
    {
        #region Properties

        /// <summary>
        /// Gets or sets the camera associated with this object
        /// </summary>
        ICamera Camera { get; set; }

        #endregion
    }
}
