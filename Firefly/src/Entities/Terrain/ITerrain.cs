namespace Firefly.Entities.Terrain
{
    /// <summary>
    /// Terrain data that can draw into reflection and refraction textures. It does not extend
    /// IEntity; IGeoMipMap adds entity behaviour on top.
    /// </summary>
    public interface ITerrain : IReflectable, IRefractable
    {
        #region Properties

        /// <summary>
        /// Gets a heightmap for the terrain
        /// </summary>
        HeightMap HeightMap { get; }

        /// <summary>
        /// Gets a normalmap for the terrain
        /// </summary>
        NormalMap NormalMap { get; }

        /// <summary>
        /// Gets a centered vertex map for the terrain
        /// </summary>
        VertexMap VertexMap { get; }

        /// <summary>
        /// Gets the scale of the terrain on the X-axis
        /// </summary>
        int HorizontalScale { get; }

        /// <summary>
        /// Gets the scale of the terrain on the Y-axis
        /// </summary>
        int VerticalScale { get; }

        /// <summary>
        /// Gets the width of the terrain
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the height of the terrain
        /// </summary>
        int Height { get; }

        #endregion
    }
}
