using System;
using Microsoft.Xna.Framework.Input;

namespace FireFly.Input
{
    /// <summary>
    /// Binds one keyboard key to an entity or a callback; KeyboardDevice sends a KeyState every
    /// frame, not only on change.
    /// </summary>
    public class KeyMap : IInputMap
    {
        #region Properties

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public Keys Key
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyMap" /> class.
        /// </summary>
        /// <param name="parentEntity">The parent entity.</param>
        /// <param name="key">The key.</param>
        /// <param name="handler">The handler.</param>
        public KeyMap(IEntity parentEntity, Keys key, GenericEventHandler eventHandler)
        {
            // If the parent is non-null it must implement IInputProcessor, because KeyboardDevice
            // casts it with 'as' and calls ProcessInput without a check.
            ParentEntity = parentEntity;
            Key = key;
            // Invoked directly when ParentEntity is null, so it must then be non-null.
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
