using Microsoft.Xna.Framework;
using System;

namespace Firefly.Components
{
    /// <summary>
    /// Implemented so that we may build up a tree of components and allow references to 
    /// the owner of this IFireflyComponent by using the property <see cref="IFireflyComponent.Game"/>.
    /// Share with <see cref="IFireflyUpdateable"/>
    /// </summary>
    public interface IFireflyComponent : IFireflyUpdateable, IDisposable
    {
        /// <summary>
        /// The owning game, reached from any component in the tree.
        /// </summary>
        Microsoft.Xna.Framework.Game Game { get; set; }
        void Initialize();
    }
}
