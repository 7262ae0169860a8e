using Microsoft.Xna.Framework;

namespace Firefly.Entities.Water
{
    /// <summary>
    /// Matches IReflectable.DrawReflection's signature, so that method can be assigned directly.
    /// </summary>
    public delegate void ReflectionDelegate(GameTime gameTime,
        Matrix reflectionMatrix);

    /// <summary>
    /// Matches IRefractable.DrawRefraction's signature, so that method can be assigned directly.
    /// </summary>
    public delegate void RefractionDelegate(GameTime gameTime);

    /// <summary>
    /// Water draws other entities through these delegates rather than holding the entities
    /// themselves.
    /// </summary>
    public interface IWater : IEntity
    {
        #region Properties
        /// <summary>
        /// Gets or sets the refraction delegate, used to draw the
        /// refraction for the reflective water surface
        /// </summary>
        RefractionDelegate RefractionDelegate { get; set; }

        /// <summary>
        /// Gets or sets the reflection delegate, used to draw the
        /// reflection for the reflective water surface
        /// </summary>
        ReflectionDelegate ReflectionDelegate { get; set; }

        /// <summary>
        /// Gets or sets the normal vector describing the direction of the sunlight
        /// </summary>
        Vector3 SunlightDirection { get; set; }

        /// <summary>
        /// Gets or sets the color of the sunlight
        /// </summary>
        Vector4 SunlightColor { get; set; }

        #endregion
    }
}
