using Microsoft.Xna.Framework;

namespace Firefly.Entities.Skies
{
    /// <summary>
    /// Represents a skydome entity responsible for rendering the skydome
    /// </summary>
    public interface ISkyDome : ISky
    {
        #region Properties

        /// <summary>
        /// Gets or sets the skydome's rendering properties
        /// </summary>
        SkyDomeProperties Properties { get; set; }

        /// <summary>
        /// Gets the skydome's shader
        /// </summary>
        CompositeSkyDomeShader Shader { get; }

        /// <summary>
        /// Gets or sets the theta of the sun, in radians
        /// </summary>
        float Theta { get; set; }

        /// <summary>
        /// Gets or sets the phi of the sun, in radians
        /// </summary>
        float Phi { get; set; }

        #endregion
    }
}
