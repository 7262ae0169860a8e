using System;
using System.Threading;

namespace Firefly.Threading.Synchronisation
{
    // The intended use for this struct is as a static variable across all threads. Even though this class can be passed around all threads, 
    // it is most effective for "cross-thread" fields. 
    // !! NOT Guaranteed to be Thread-Safe !!
    public struct ThreadLocal<T> 
    {
        /// <summary>
        /// The slot is allocated on first get or set. All threads share the slot and each sees its
        /// own value.
        /// </summary>
        private LocalDataStoreSlot _slot;
        private SpinLock _spinLock;

        public T Value {
            get {
                if (_slot == null)
                    GetSlot();
                // A thread that has not set a value reads null here, so a value type must be set
                // before it is read.
                return (T)Thread.GetData(_slot);
            }
            set {
                if (_slot == null)
                    GetSlot();

                Thread.SetData(_slot, value);
            }
        }

        private void GetSlot() 
        {
            try {
                _spinLock.Aquire();
                // Rechecked under the lock so that racing threads allocate only one slot.
                if (_slot == null) {
                    _slot = Thread.AllocateDataSlot();
                }
            } finally {
                _spinLock.Release();
            }
        }
    }
}
