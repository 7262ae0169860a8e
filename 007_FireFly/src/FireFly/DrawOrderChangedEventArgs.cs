/*
 * Carries a component's new draw order to DrawOrderChanged handlers; only subclasses can reassign
 * it.
 */
using System;

namespace Firefly
{
    public class DrawOrderChangedEventArgs : EventArgs
    {
        public int DrawOrder { get; protected set; }

        public DrawOrderChangedEventArgs(int drawOrder)
        {
            this.DrawOrder = drawOrder;
        }
    }
}
