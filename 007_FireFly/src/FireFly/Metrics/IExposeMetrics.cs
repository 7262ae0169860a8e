using System.Collections.Generic;

namespace Firefly.Metrics
{
    /// <summary>
    /// Inherited by a type that wants to be tracked for its metrics
    /// </summary>
    public interface IExposeMetrics
    {
        bool MetricsEnabled { get; set; }
        List<IMetric> Metrics { get; }

        /// <summary>
        /// Sets up metric tracking; DeinitializeMetrics tears it down.
        /// </summary>
        void InitializeMetrics();
        void DeinitializeMetrics();
    }
}
