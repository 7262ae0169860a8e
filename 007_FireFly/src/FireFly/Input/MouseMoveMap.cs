using System;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    /// <summary>
    /// Binds mouse movement to an entity or a callback; the value passed is an absolute position,
    /// or an offset from centre when the mouse is locked.
    /// </summary>
    public class MouseMoveMap : IInputMap
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseMoveMap" /> class.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="handler">The handler.</param>
        public MouseMoveMap(IEntity parentEntity, GenericEventHandler eventHandler)
        {
            // A null parent means the handler is invoked directly with a Vector2.
            ParentEntity = parentEntity;
            // Required when ParentEntity is null, since it is invoked without a null check.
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
