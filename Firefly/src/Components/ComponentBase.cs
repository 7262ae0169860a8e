/*
 * Abstract base for components attached to an entity: it starts every component enabled, offers
 * empty Initialize and Update hooks to override, and leaves Dispose to each subclass, which alone
 * can set Disposed.
 */
using Microsoft.Xna.Framework;
using Firefly.Entities;

namespace Firefly.Components
{
    public abstract class ComponentBase : IComponent
    {
        #region Fields
        #endregion
        #region Constructors
        public ComponentBase()
        {
            // Parent stays null and UpdateOrder stays 0 until a caller assigns them.
            Enabled = true;
        }
        #endregion
        #region Destructors
        public abstract void Dispose();
        #endregion
        #region Properties
        public IEntity Parent
        {
            get;
            set;
        }
        public virtual void Initialize()
        {
        }

        public bool Enabled
        {
            get;
            set;
        }

        public int UpdateOrder
        {
            get;
            set;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public bool Disposed
        {
            get;
            protected set;
        }
        #endregion
    }
}
