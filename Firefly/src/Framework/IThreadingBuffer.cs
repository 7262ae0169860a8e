using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    /// <summary>
    /// A buffer whose values, including GameTime, CopyTo moves into another buffer for use across
    /// threads.
    /// </summary>
    public interface IThreadingBuffer
    {
        #region Properties

        /// <summary>
        /// Gets or sets the gametime for use in threading
        /// </summary>
        GameTime GameTime { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the temporary buffers to permanent ones
        /// </summary>
        /// <param name="buffer">The other buffer</param>
        void CopyTo(IThreadingBuffer buffer);

        #endregion
    }
}
