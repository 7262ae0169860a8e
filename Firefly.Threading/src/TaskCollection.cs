namespace Firefly.Threading
{
    /// <summary>
    /// The tasks that one Parallel.DoWork call started, in the order of their delegates.
    /// </summary>
    public class TaskCollection<T> where T : Task
    {
        private readonly T[] _tasks;

        public TaskCollection(T[] tasks)
        {
            _tasks = tasks;
        }

        public T this[int index]
        {
            get { return _tasks[index]; }
        }

        public int Count
        {
            get { return _tasks.Length; }
        }

        /// <summary>
        /// Waits on every task in turn; the first failure is rethrown after all have been waited.
        /// </summary>
        public void Wait()
        {
            System.Exception error = null;
            foreach (T task in _tasks)
            {
                try { task.Wait(); }
                catch (System.Exception e) { if (error == null) error = e; }
            }
            if (error != null)
                throw error;
        }
    }
}
