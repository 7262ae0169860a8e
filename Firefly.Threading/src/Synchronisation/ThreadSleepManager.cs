namespace Firefly.Threading.Synchronisation
{
    /// <summary>
    /// Manages the operations and system calls necessary to make a thread
    /// explicitly sleep.
    /// </summary>
    internal class ThreadSleepManager
    {
        public ThreadSleepManager()
        {
        }

        /// <summary>
        /// All instances share one static semaphore, so a release here can wake a thread waiting
        /// through any manager.
        /// </summary>
        public static void WakeThreads()
        {
            semaphore.Release();
        }

        /// <summary>
        /// Releases count permits at once, one per waiting thread to wake.
        /// </summary>
        public static void WakeThreads(int count)
        {
            semaphore.Release(count);
        }

        public void Wait()
        {
            semaphore.Aquire();
        }

        public static void TransparentWait()
        {
            semaphore.Wait();
        }

        private static Semaphore semaphore = new Semaphore();
    }
}
