/*
 * Base contract for components: updateable, disposable and attached to an owning entity.
 */
using Firefly.Entities;
using Firefly.Framework;

namespace Firefly.Components
{
    public interface IComponent : IUpdateable, IDisposable
    {
        IEntity Parent { get; set; }
        void Initialize();
    }
}
