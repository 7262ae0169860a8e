using System;

namespace Firefly.Compositors
{
    public partial class TextCompositor : IDisposable
    {
        #region IDisposable Members
        /// <summary>
        /// Gets if resources have been disposed for the current IDisposable object.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Disposes of resources for the current IDisposable object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of resources for the current IDisposable object. 
        /// </summary>
        /// <param name="disposing">A flag allowing inherited objects to bypass the dispose method.</param>
        protected virtual void Dispose(bool disposing)
        {
            // safe to dispose managed resources?
            if (disposing)
            {
                // UnloadContent runs before the batch is disposed, so overrides can still use
                // SpriteBatch.
                UnloadContent();
                // A batch passed in to a constructor is left to the code that shares it.
                if (!_sharedSpriteBatch)
                    SpriteBatch.Dispose();
            }

            // Set on both paths, including the finalizer path.
            IsDisposed = true;
        }

        /// <summary>
        /// Destroys the running instance of the current IDisposable object.
        /// </summary>
        ~TextCompositor()
        {
            Dispose(false);
        }
        #endregion
    }
}
