using System.Collections.Generic;
using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Framework;
using Firefly.SceneManagement;

namespace Firefly.Entities
{
    /// <summary>
    /// Represents a generic entity in game
    /// </summary>
    public interface IEntity : IDrawable, IHasContent, IHasCamera, ISpatial3D, ISerializable, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the entity which contains this entity, if applicable
        /// </summary>
        IEntity ParentEntity { get; set; }

        /// <summary>
        /// Gets or sets the scene containing this entity
        /// </summary>
        IScene ParentScene { get; set; }

        /// <summary>
        /// Returns a list of all components held directly by this entity
        /// </summary>
        List<IComponent> Components { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the scene immediately after adding the entity
        /// </summary>
        /// <param name="parentEntity">The entity containing this entity, if applicable</param>
        /// <param name="parentScene">The scene containing this entity</param>
        void Initialize(IEntity parentEntity, IScene parentScene);

        /// <summary>
        /// Registers a component with this entity
        /// </summary>
        /// <param name="component">The component to be registered</param>
        void RegisterComponent(IComponent component);

        /// <summary>
        /// Unregisters and disposes of a component
        /// </summary>
        /// <param name="component">The component to be removed</param>
        void UnRegisterComponent(IComponent component);

        #endregion

    }
}
