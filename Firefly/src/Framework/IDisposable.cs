namespace Firefly.Framework
{
    /// <summary>
    /// Extends System.IDisposable, so instances still work in using statements.
    /// </summary>
    public interface IDisposable : System.IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether or not this object has been disposed
        /// </summary>
        bool Disposed { get; }

        #endregion
    }
}
