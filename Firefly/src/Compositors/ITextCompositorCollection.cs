namespace Firefly.Compositors
{
    /// <summary>
    /// Represents a collection of compositors
    /// </summary>
    public interface ITextCompositorCollection
    {
        #region Properties

        /// <summary>
        /// Gets the number of registered compositors
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the compositor at the specified index
        /// </summary>
        ICompositor this[int index] { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Registers a compositor
        /// </summary>
        /// <param name="compositor">The compositor to be registered</param>
        void RegisterCompositor(ICompositor compositor);

        /// <summary>
        /// Clears all compositors from the collection
        /// </summary>
        void Clear();

        #endregion
    }
}
