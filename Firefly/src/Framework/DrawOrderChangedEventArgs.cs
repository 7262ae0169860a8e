using System;

namespace Firefly.Framework
{
    /// <summary>
    /// Arguments that are passed when the DrawOrder property changes.
    /// </summary>
    public class DrawOrderChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Order value after the change.
        /// </summary>
        public int NewOrder { get; protected set; }
        /// <summary>
        /// Order value before the change.
        /// </summary>
        public int OldOrder { get; protected set; }

        /// <summary>
        /// Parameter order is new value first, then old value.
        /// </summary>
        public DrawOrderChangedEventArgs(int newOrder, int oldOrder)
        {
            NewOrder = newOrder;
            OldOrder = oldOrder;
        }
    }
}
