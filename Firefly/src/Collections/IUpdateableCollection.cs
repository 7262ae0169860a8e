using System.Collections.Generic;

namespace Firefly.Collections
{
    /// <summary>
    /// A collection whose change notifications can be held back while a batch of changes is made.
    /// </summary>
    public interface IUpdateableCollection<T> : ICollection<T>
    {
        bool IsUpdating { get; }

        void BeginUpdate();
        void EndUpdate();
    }
}
