/*
 * Holds a settable 3D position as a metric; the empty constructor leaves it at the zero vector.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Metrics
{
    public class PositionMetric : IMetric
    {
        #region Properties
        public Vector3 Position { get; set; }
        #endregion

        #region Constructor
        public PositionMetric()
        {
        }
        #endregion
    }
}
