using System.Threading;

namespace Firefly.Threading.Collections
{
    /// <summary>
    /// A node of a singly linked list whose links are swapped atomically.
    /// </summary>
    public class SingleLinkNode<T>
    {
        public SingleLinkNode<T> Next;
        public T Item;

        /// <summary>
        /// Sets location to newValue if it still holds comparand; true when the swap happened.
        /// </summary>
        public static bool Compare(ref SingleLinkNode<T> location, SingleLinkNode<T> comparand, SingleLinkNode<T> newValue)
        {
            return Interlocked.CompareExchange(ref location, newValue, comparand) == comparand;
        }
    }
}
