using System;

namespace Firefly
{
    #region | Update and Draw |

    /// <summary>
    /// Provides data for the UpdateOrderChanged event.
    /// </summary>
    public class UpdateOrderChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the new update order.
        /// </summary>
        public int UpdateOrder { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the UpdateOrderChangedEventArgs with the specified update order.
        /// </summary>
        /// <param name="updateOrder">The update order to be provided.</param>
        public UpdateOrderChangedEventArgs(int updateOrder)
        {
            // Holds the order as it was when the event was raised, even if it changes again before
            // a handler reads it.
            UpdateOrder = updateOrder;
        }
    }

    #endregion

    #region | Messages and Flags |

    /// <summary>
    /// Provides data for the EnabledChanged event.
    /// </summary>
    public class EnabledChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value which specifies whether the received message has been enabled or disabled.
        /// </summary>
        public bool Enabled { get; protected set; }

        /// <summary>
        /// Initializes a new instance of EnabledChangedEventArgs with the specified boolean value.
        /// </summary>
        public EnabledChangedEventArgs(bool enabled)
        {
            // Fixed at construction, so each handler sees the value that triggered the event.
            Enabled = enabled;
        }
    }

    #endregion
}
