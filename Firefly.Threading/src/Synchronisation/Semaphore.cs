using System;
using System.Threading;

namespace Firefly.Threading.Synchronisation
{
    /// <summary>
    /// Counting semaphore built on Monitor. The count never goes below zero.
    /// </summary>
    public class Semaphore
    {
        private volatile int _refCount;
        private readonly object _syncLock;

        public int RefCount { get { return _refCount; } }

        public Semaphore() : this(0)
        {
            // Do nothing
        }

        public Semaphore(int initialCount)
        {
            if (initialCount < 0) {
                throw new ArgumentOutOfRangeException("initialCount", "InitialCount must be >= 0." );
               }   

            _syncLock = new object();
            _refCount = initialCount;
        }

        public void Aquire()
        {
            lock (_syncLock) {
                // A loop is needed because PulseAll wakes every waiter and another one may take
                // the count first.
                while (_refCount == 0) {
                    Monitor.Wait(_syncLock);
                }
                _refCount--;
            }
        }

        public bool Aquire(int millisecondsTimeout)
        {
            lock (_syncLock)
            {
                // Monitor.Wait returns false if time runs out, hence we give up.
                while (_refCount == 0) {
                    // The timeout restarts on each wakeup, so the total wait can exceed
                    // millisecondsTimeout when other threads win the count.
                    if (Monitor.Wait(_syncLock, millisecondsTimeout) == false) {
                        return false;
                    }
                }
                _refCount--;
                return true;
            }
        }

        /// <summary>
        /// Takes no count. When the count is zero, it blocks only until the next Release pulse.
        /// The count is read under the lock, so a Release cannot pulse between the check and the
        /// wait.
        /// </summary>
        public void Wait() 
        {
            lock (_syncLock) {
                if (_refCount == 0) {
                    Monitor.Wait(_syncLock);
                }
            }
        }

        public bool Wait(int millisecondTimeout) 
        {
            lock (_syncLock) {
                if (_refCount == 0) {
                    // Returns false on timeout. With a nonzero count, it returns true at once.
                    return Monitor.Wait(_syncLock, millisecondTimeout);
                }
            } return true;
        }

        public void Release() 
        {
            lock (_syncLock) {
                _refCount++;
                // PulseAll wakes Wait callers as well as Aquire callers.
                Monitor.PulseAll(_syncLock);
            }
        }

        public void Release(int count) 
        {
            // Count must be positive.
            if (count < 1)
                throw new ArgumentOutOfRangeException("count", "Count must be > 0");

            lock (_syncLock) {
                _refCount += count;
                Monitor.PulseAll(_syncLock);
            }
        }
    }
}
