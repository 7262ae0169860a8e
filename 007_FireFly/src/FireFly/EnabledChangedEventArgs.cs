/*
 * Carries the new enabled flag for an enabled-state change; only subclasses may reassign it.
 */
using System;

namespace FireFly
{
    public class EnabledChangedEventArgs : EventArgs
    {
        public bool Enabled
        {
            get;
            protected set;
        }

        public EnabledChangedEventArgs(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
