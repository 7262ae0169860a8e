/*
 * Holds a settable count of rendered indices, exposed as an IMetric.
 */
namespace Firefly.Metrics
{
    public class RenderedIndiceCountMetric : IMetric
    {
        public RenderedIndiceCountMetric()
        {

        }

        public int Count { get; set; }
    }
}
