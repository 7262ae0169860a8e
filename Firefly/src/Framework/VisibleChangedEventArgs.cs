using System;

using Microsoft.Xna.Framework;



namespace Firefly.Framework
{
    /// <summary>
    /// Provides data for the <see cref="IVisible.VisibleChanged" /> event.
    /// </summary>
    public class VisibleChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the new visibility value after the change.
        /// </summary>
        public bool Visible { get; protected set; }


        public VisibleChangedEventArgs(bool visible)
            : base()
        {
            Visible = visible;
        }
    }
}
