using System;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    /// <summary>
    /// Binds one mouse button to an entity or a callback; MouseDevice reports Pressed or Released
    /// for it every frame.
    /// </summary>
    public class MouseButtonMap : IInputMap
    {
        #region Properties

        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        /// <value>
        /// The button.
        /// </value>
        public MouseButton Button
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseButtonMap" /> class.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="button">The button.</param>
        /// <param name="handler">The handler.</param>
        public MouseButtonMap(IEntity parentEntity, MouseButton button, GenericEventHandler eventHandler)
        {
            // With a null parent, the handler is called directly with a ButtonState, so it must
            // not be null.
            ParentEntity = parentEntity;
            // Values outside the five buttons MouseDevice knows about are always reported as
            // Released.
            Button = button;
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
        #endregion
        #region Properties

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
