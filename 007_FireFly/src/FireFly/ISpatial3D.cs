using Microsoft.Xna.Framework;

namespace Firefly
{
    /// <summary>
    /// Inherited by anything that has a 3D position
    /// </summary>
    public interface ISpatial3D
    {
        Vector3 Position { get; set; }

        /// <summary>
        /// Sets all three coordinates at once, equivalent to assigning Position.
        /// </summary>
        void SetPosition(float x, float y, float z);
    }
}
