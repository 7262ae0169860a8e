/*
 * A stack shared between threads: _head is a sentinel node that never holds an item, and Push and
 * Pop change only _head.Next through SingleLinkNode<T>.Compare, re-reading it and retrying while
 * Compare returns false.
 */
namespace Firefly.Threading.Collections
{
    public class ConcurrentStack<T>
    {
        private SingleLinkNode<T> _head;

        public ConcurrentStack() 
        {
            _head = new SingleLinkNode<T>();
        }

        public void Push(T item) 
        {
            var newNode = new SingleLinkNode<T>();
            newNode.Item = item;

            do {
                newNode.Next = _head.Next;
            } while (!SingleLinkNode<T>.Compare(ref _head.Next, newNode.Next, newNode));
        }

        public bool Pop(out T item) 
        {
            SingleLinkNode<T> node;
            do {
                node = _head.Next;
                if (node == null) {
                    item = default(T);
                    return false;
                }
            } while (!SingleLinkNode<T>.Compare(ref _head.Next, node, node.Next));
            
            item = node.Item;
            return true;
        }

        /// <summary>
        /// An empty stack yields default(T), which cannot be told apart from a stored default
        /// value; use Pop(out) when that matters.
        /// </summary>
        public T Pop() 
        {
            T item;
            Pop(out item);
            return item;
        }

    }

}
