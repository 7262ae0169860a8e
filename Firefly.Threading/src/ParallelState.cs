namespace Firefly.Threading {
    /// <summary>
    /// Adds one caller-defined State value, shared by every iteration of a loop, alongside the base
    /// stop flag.
    /// </summary>
    public class ParallelState<T> : ParallelState
    {
        public T State { get; set; }
        public ParallelState() : base() { }
    }

    /// <summary>
    /// Shared by every iteration of a parallel loop: once any iteration calls Stop, the loop's
    /// replicas take no further iterations.
    /// </summary>
    public class ParallelState
    {
        private volatile bool _isStopped;

        public bool IsStopped { get { return _isStopped; } }

        public void Stop()
        {
            _isStopped = true;
        }
    }
}
