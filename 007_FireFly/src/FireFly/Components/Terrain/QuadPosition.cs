namespace Firefly.Components.Terrain
{
    /// <summary>
    /// The sides of a patch that are stitched to a coarser neighbour; each value picks one of a
    /// GeoMipMapNode's index variants.
    /// </summary>
    public enum QuadPosition
    {
        None = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        Left = 4,
        RightUp = 5,
        RightDown = 6,
        LeftDown = 7,
        LeftUp = 8
    }
}
