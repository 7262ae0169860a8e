using System;

namespace FireFly.Input
{
    /// <summary>
    /// Binds a thumb stick to an entity or a callback, in the same shape as the other input maps.
    /// </summary>
    public class GamePadThumbStickMap : IInputMap
    {
        #region Properties

        /// <summary>
        /// Gets or sets the thumb stick.
        /// </summary>
        /// <value>
        /// The thumb stick.
        /// </value>
        public GamePadThumbStick ThumbStick
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GamePadThumbStickMap" /> class.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="thumbStick">The thumb stick.</param>
        /// <param name="eventHandler">The handler.</param>
        public GamePadThumbStickMap(IEntity parentEntity, GamePadThumbStick thumbStick, GenericEventHandler eventHandler)
        {
            // As with the other maps, a null parent means the handler is called directly, so a
            // handler is needed in that case.
            ParentEntity = parentEntity;
            EventHandler = eventHandler;
            ThumbStick = thumbStick;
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
