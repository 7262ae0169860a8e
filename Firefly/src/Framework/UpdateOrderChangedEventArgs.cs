using System;

namespace Firefly.Framework
{
    /// <summary>
    /// EventArgs that accompany an UpddateOrderChanged event
    /// </summary>
    public class UpdateOrderChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Returns the new UpdateOrder value of <see cref="IUpdateable"/> that was changed
        /// </summary>
        public int NewOrder { get; protected set; }

        /// <summary>
        /// Returns the previous UpdateOrder value of <see cref="IUpdateable"/> that was changed
        /// </summary>
        public int OldOrder { get; protected set; }

        /// <summary>
        /// Instantiates an instance of the UpdateOrderChangedArgs
        /// </summary>
        /// <param name="newOrder">The new UpdateOrder value of the object</param>
        /// <param name="oldOrder">The previous UpdateOrder value of the object</param>
        public UpdateOrderChangedEventArgs(int newOrder, int oldOrder)
        {
            // The new and old order values are stored as given, with no check that they differ.
            NewOrder = newOrder;
            OldOrder = oldOrder;
        }
    }
}
