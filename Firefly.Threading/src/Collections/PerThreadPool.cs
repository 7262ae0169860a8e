using System;
using System.Threading;
using System.Collections.Generic;

namespace Firefly.Threading.Collections
{
    /// <summary>
    /// Reusable objects kept per thread. An item returned on one thread is only handed out again on
    /// that same thread.
    /// </summary>
    public class PerThreadPool<T> where T : class
    {
        private Dictionary<Thread, Queue<T>> _items;
        private Function<T> _initializer;

        public PerThreadPool(Function<T> initializer, int threadCapacity) 
        {
            if (initializer == null)
                throw new ArgumentNullException("initializer");

            _initializer = initializer;

            // threadCapacity only presizes the dictionary.
            _items = new Dictionary<Thread, Queue<T>>(threadCapacity);
        }

        public T Get() 
        {
            Queue<T> queue = CurrentThreadQueue();

            // An empty queue creates a fresh item instead of blocking, so the pool never limits
            // how many items exist.
            if (queue.Count == 0) {
                return _initializer.Invoke();
            }
            return queue.Dequeue();
        }

        public void Return(T item) 
        {
            CurrentThreadQueue().Enqueue(item);
        }

        /// <summary>
        /// The calling thread's queue, made on its first use. The dictionary is shared by every
        /// thread, so it is only touched under its lock; each queue belongs to one thread.
        /// </summary>
        private Queue<T> CurrentThreadQueue()
        {
            lock (_items) {
                if (!_items.ContainsKey(Thread.CurrentThread)) {
                    _items[Thread.CurrentThread] = new Queue<T>();
                }
                return _items[Thread.CurrentThread];
            }
        }
    }
}
