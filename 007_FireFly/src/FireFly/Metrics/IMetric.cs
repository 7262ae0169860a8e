namespace Firefly.Metrics
{
    /// <summary>
    /// Marks a value that a component exposes as a metric.
    /// </summary>
    public interface IMetric
    {
    }
}
