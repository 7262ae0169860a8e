/*
 * Carries the new visibility flag for a visibility change; only subclasses may reassign it.
 */
using System;

namespace FireFly
{
	public class VisibleChangedEventArgs : EventArgs
	{
        public bool Visible
        {
            get; 
            protected set;
        }

		public VisibleChangedEventArgs(bool visible)
		{
            Visible = visible;
		}
	}
}
