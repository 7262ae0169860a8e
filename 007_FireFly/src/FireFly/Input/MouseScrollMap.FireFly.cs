using System;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    /// <summary>
    /// Binds the mouse scroll wheel to either an entity or a bare callback; MouseDevice reports the
    /// wheel's accumulated value, not a per-frame delta.
    /// </summary>
    public class MouseScrollMap : IInputMap
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseScrollMap" /> class.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="handler">The handler.</param>
        public MouseScrollMap(IEntity parentEntity, GenericEventHandler eventHandler)
        {
            // When a parent entity is set, input goes through its IInputProcessor and the handler
            // travels inside the event args; when null, the handler is invoked directly.
            ParentEntity = parentEntity;
            // Must be non-null when ParentEntity is null, since MouseDevice invokes it without a
            // check.
            EventHandler = eventHandler;
        }      

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the parent entity.
        /// </summary>
        /// <value>
        /// The parent entity.
        /// </value>
        public IEntity ParentEntity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the handler.
        /// </summary>
        /// <value>
        /// The handler.
        /// </value>
        public GenericEventHandler EventHandler
        {
            get;
            set;
        }

        #endregion
    }
}
