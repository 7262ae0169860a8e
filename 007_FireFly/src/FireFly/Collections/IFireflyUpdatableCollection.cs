namespace Firefly.Collections
{
    /// <summary>
    /// The data structure should batch events when an object is added, this class provides the
    /// functionality
    /// </summary>
    /// 
    public interface IFireflyUpdatableCollection
    {
        bool IsUpdating { get; }
        /// <summary>
        /// Starts a batch so that events from additions are held until EndUpdate.
        /// </summary>
        void BeginUpdate();
        void EndUpdate();
    }
}
