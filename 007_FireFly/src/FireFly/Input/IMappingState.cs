using System;

namespace Firefly.Input
{
    /// <summary>
    /// Set on instantiation of a state for an input
    /// </summary>
    public interface IMappingState : IDisposable
    {
        /// <summary>
        /// True when the state differs from the last update, allowing unchanged input to be
        /// skipped.
        /// </summary>
        bool StateChanged { get; }
    }
}
