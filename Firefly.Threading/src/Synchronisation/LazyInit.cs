/*
 * Creates a value on the first read of Value and returns the same instance afterwards: one shared
 * instance, or one per thread with the ThreadLocal option. Construct calls the given delegate, or
 * else T's parameterless constructor by reflection. As a struct, each copy keeps its own _item,
 * lock and slot.
 */
using System;
using System.Reflection;
using System.Threading;

// This synchronisation primitive is heavily ispired by Art Of Multi-Processor Programming

namespace Firefly.Threading.Synchronisation {
    // The class that holds the actual lazy data. 
    public struct LazyInit<T> where T : class
    {
		private volatile T _item;
        private LazyInitOptions _options;
		private SpinLock _spinLock;
        private ThreadLocal<T> _threadLocal;
        private Function<T> _constructor;
        
		/// <summary>
		/// Empty argument-type list, so GetConstructor finds the parameterless constructor.
		/// </summary>
		private static readonly Type[] _empty = new Type[0];

        /// <summary>
        /// Reflects only the shared instance, not values built in ThreadLocal mode.
        /// </summary>
        public bool HasValue { get { return (_item != null); } }

        public T Value 
		{
        	get {
				if (_options == LazyInitOptions.ThreadLocal) {
					return GetThreadLocal();
				} else {
					if (_item == null)
						CreateInstance();
					return _item;
				}				
        	}
        }

        public LazyInit(Function<T> constructor) 
			: this(constructor, LazyInitOptions.AllowMultipleCreation)
		 {

		}

		public LazyInit(Function<T> constructor, LazyInitOptions options)
		{
            _constructor = constructor;
			_options = options;
			_item = null;
            _threadLocal = default(ThreadLocal<T>);
            _spinLock = default(SpinLock);
        }

        private T GetThreadLocal() 
        {
            var item = _threadLocal.Value;
            // A null slot means this thread has not built its value yet, so a constructor
            // returning null is called again on the next read.
            if (item == null) {
                item = Construct();
                _threadLocal.Value = item;
            }
            return item;
        }

        private void CreateInstance() 
        {
            if (_options == LazyInitOptions.AllowMultipleCreation) {
                var item = Construct();
                // Racing threads may each construct; CompareExchange publishes only the first, and
                // a loser disposes its own instance if it is IDisposable.
                if (Interlocked.CompareExchange(ref _item, item, null) != null) {
                    var disposableItem = item as IDisposable;
                    
                    if (disposableItem != null)
                        disposableItem.Dispose();
                }
            } else {
                try {
                    _spinLock.Aquire();
                    // Checked again under the lock, since another thread may have built the item
                    // while this one waited.
                    if (_item == null) {
                        _item = Construct();
                    }
                } finally {
                    _spinLock.Release();
                }
            }
        }

        private T Construct() 
        {
            if (_constructor != null) {
                return _constructor();
            } else {
                var constr = typeof(T).GetConstructor(_empty);
                if (constr == null) 
                    throw new InvalidOperationException("A constructor must be specified for types without a parameterless constructor.");
                return constr.Invoke(null) as T;
            }
        }
	}
}
