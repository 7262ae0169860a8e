using System;

namespace FireFly.Input
{
    /// <summary>
    /// Specifies an Interface for a InputMap.
    /// An InputMap class is used to wrap the input data into game logic.
    /// </summary>
    public interface IInputMap
    {
        /// <summary>
        /// Gets or sets the reference to the Entity which holds this InputMap
        /// </summary>
        IEntity ParentEntity
        {
            get;
            // Links the map to the entity it drives, so input reaches that entity's logic.
            set;
        }

        /// <summary>
        /// Gets or sets the InputEventHandler
        /// </summary>
        GenericEventHandler EventHandler
        {
            get;
            // Settable so the game can change what an input does without replacing the map.
            set;
        }
    }
}
