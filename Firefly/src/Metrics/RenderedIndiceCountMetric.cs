/*
 * Holds a single count that callers set and read; nothing here changes it.
 */
namespace Firefly.Metrics
{
	public class RenderedIndiceCountMetric : IMetric
	{
		public int Count { get; set; }
	}
}
