using Microsoft.Xna.Framework;

namespace Firefly.Metrics {
	/// <summary>
	/// Stores position information about the entity to which it is attached compared against standard world coordinates.
	/// </summary>
	public class PositionMetric : IMetric {
		/// <summary>
		/// Stores and returns the position of the entity in world coordinates.
		/// </summary>
		public Vector3 Position { get; set; }
	}
}
