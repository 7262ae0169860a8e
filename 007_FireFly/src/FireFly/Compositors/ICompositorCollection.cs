namespace Firefly.Compositors
{
    /// <summary>
    /// Inherited by anything that can contain a collection of compositors
    /// </summary>
    public interface ICompositorCollection
    {
        ICompositor this[int index]
        {
            get;
        }

        int Count
        {
            get;
        }

        /// <summary>
        /// Adds a compositor, which then becomes reachable through the indexer.
        /// </summary>
        void RegisterCompositor(ICompositor compositor);
        void Clear();
    }
}
