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
}
