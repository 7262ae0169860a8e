using System;

namespace Firefly.Framework
{
    /// <summary>
    /// Arguments that are passed when the Enabled property is changed.
    /// </summary>
    public class EnabledChangedEventArgs : EventArgs
    {
        public bool Enabled { get; protected set; }

        /// <summary>
        /// Carries the value Enabled has after the change.
        /// </summary>
        public EnabledChangedEventArgs(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
