using Microsoft.Xna.Framework;

namespace Firefly.Entities.Skies
{
    /// <summary>
    /// Represents a generic sky entity
    /// </summary>
    public interface ISky : IEntity, IReflectable, IRefractable
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether or not the sky
        /// should update time on its own
        /// </summary>
        bool RealTime { get; set; }

        /// <summary>
        /// Gets a normal vector describing the direction of the sunlight
        /// </summary>
        Vector3 SunlightDirection { get; }

        /// <summary>
        /// Gets a color representing the color of the sunlight
        /// </summary>
        Vector4 SunlightColor { get; }

        /// <summary>
        /// Gets a color representing the color of the fog
        /// </summary>
        Vector3 FogColor { get; }

        /// <summary>
        /// Gets the density to apply to the fog
        /// </summary>
        float FogDensity { get; }

        #endregion

    }
}
