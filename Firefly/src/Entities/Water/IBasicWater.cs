namespace Firefly.Entities.Water
{
    /// <summary>
    /// Water configured by BasicWaterProperties and drawn with BasicWaterShader.
    /// </summary>
    public interface IBasicWater : IWater
    {
        #region Properties

        /// <summary>
        /// Gets or sets the basic water's properties
        /// </summary>
        BasicWaterProperties Properties { get; set; }

        /// <summary>
        /// Gets the basic water's shader
        /// </summary>
        BasicWaterShader Shader { get; }

        #endregion

    }
}
