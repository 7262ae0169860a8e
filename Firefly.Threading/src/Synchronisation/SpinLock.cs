using System.Threading;

namespace Firefly.Threading.Synchronisation
{
    /// <summary>
    /// Busy-wait lock held in a struct. It must live in a field and not be copied, because a copy
    /// has its own flag.
    /// </summary>
    public struct SpinLock
    {
        private volatile int _isLocked;

        public bool IsLocked { get { return _isLocked == 1; } }

        // Note: Init using default() or spinLock = new SpinLock() to set value method.

        public SpinLock(bool initialState) 
        {
            _isLocked = initialState ? 1 : 0;
        }

        // Note that Aquire and TryAquire are parameterless methods. This is done to force a refactoring
        // if the actual interface needs to be something more complex. The user of the class is then forced
        // to refactor the code himself instead of suddenly observing run-time errors.
        public void Aquire() 
        {
            // Spins without yielding until it swaps the flag from 0 to 1.
            do {

            } while (Interlocked.CompareExchange(ref _isLocked, 1, 0) == 1);
        }

        public bool TryAquire() 
        {
            // Writes 1 even when the lock is already held, which leaves it unchanged. Returns true
            // only when the flag was 0.
            return (Interlocked.Exchange(ref _isLocked, 1) == 0);
        }

        public void Release() 
        {
            // Checks no owner: a Release from any thread frees the lock.
            _isLocked = 0;
        }
    }
}
