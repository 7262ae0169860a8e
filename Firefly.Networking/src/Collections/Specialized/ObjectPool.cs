using System;
using System.Collections.Generic;

namespace Firefly.Collections.Specialized
{
    /// <summary>
    /// One pool for objects of any poolable type, kept apart by type. Every member locks the pool,
    /// so a receive thread and Send callers can aquire and release at once.
    /// </summary>
    public class ObjectPool : IDisposable
    {
        private readonly Dictionary<Type, Stack<object>> _available = new Dictionary<Type, Stack<object>>();
        private readonly Dictionary<Type, List<object>> _used = new Dictionary<Type, List<object>>();

        /// <summary>
        /// Creates count new objects of T, ready to be aquired.
        /// </summary>
        public void SeedBuffer<T>(int count) where T : IPoolableObject, new()
        {
            lock (this)
            {
                for (int i = 0; i < count; i++)
                    Available(typeof(T)).Push(new T());
            }
        }

        /// <summary>
        /// Hands out an available object, or a new one when none is left.
        /// </summary>
        public T Aquire<T>() where T : IPoolableObject, new()
        {
            lock (this)
            {
                Stack<object> available = Available(typeof(T));
                T item = available.Count > 0 ? (T)available.Pop() : new T();
                Used(typeof(T)).Add(item);
                return item;
            }
        }

        /// <summary>
        /// Takes back an object that this pool handed out; anything else, or an object released
        /// twice, is ignored.
        /// </summary>
        public void Release<T>(T item) where T : IPoolableObject, new()
        {
            lock (this)
            {
                if (Used(typeof(T)).Remove(item))
                    Available(typeof(T)).Push(item);
            }
        }

        public int GetAvailableCount<T>() where T : IPoolableObject, new()
        {
            lock (this)
                return Available(typeof(T)).Count;
        }

        public int GetUsedCount<T>() where T : IPoolableObject, new()
        {
            lock (this)
                return Used(typeof(T)).Count;
        }

        /// <summary>
        /// Makes every object in use available again.
        /// </summary>
        public void Reset()
        {
            lock (this)
            {
                foreach (KeyValuePair<Type, List<object>> used in _used)
                {
                    foreach (object item in used.Value)
                        Available(used.Key).Push(item);
                    used.Value.Clear();
                }
            }
        }

        /// <summary>
        /// Disposes every pooled object that is disposable and empties the pool.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                Reset();
                foreach (Stack<object> available in _available.Values)
                {
                    foreach (object item in available)
                    {
                        IDisposable disposable = item as IDisposable;
                        if (disposable != null)
                            disposable.Dispose();
                    }
                    available.Clear();
                }
            }
        }

        private Stack<object> Available(Type type)
        {
            return Of(_available, type);
        }

        private List<object> Used(Type type)
        {
            return Of(_used, type);
        }

        private static T Of<T>(Dictionary<Type, T> byType, Type type) where T : new()
        {
            T items;
            if (!byType.TryGetValue(type, out items))
                byType[type] = items = new T();
            return items;
        }
    }
}
