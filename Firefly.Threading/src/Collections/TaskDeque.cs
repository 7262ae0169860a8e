namespace Firefly.Threading.Collections
{
    /// <summary>
    /// A work group's tasks. The owning worker pushes and pops at the bottom (newest first); other
    /// workers steal from the top (oldest first). The store grows when it is full.
    /// </summary>
    internal class TaskDeque
    {
        private CircularArray<Task> _tasks;
        private long _bottom;
        private long _top;

        public TaskDeque(int capacity)
        {
            int logSize = 0;
            while ((1 << logSize) < capacity)
                logSize++;
            _tasks = new CircularArray<Task>(logSize);
        }

        public void Push(Task task)
        {
            lock (this)
            {
                if (_bottom - _top >= _tasks.Size)
                    _tasks = _tasks.Grow(_bottom, _top);
                _tasks[_bottom++] = task;
            }
        }

        /// <summary>Null when empty.</summary>
        public Task Pop()
        {
            lock (this)
            {
                if (_bottom == _top)
                    return null;
                Task task = _tasks[--_bottom];
                _tasks[_bottom] = null;
                return task;
            }
        }

        /// <summary>Null when empty.</summary>
        public Task Steal()
        {
            lock (this)
            {
                if (_bottom == _top)
                    return null;
                Task task = _tasks[_top];
                _tasks[_top++] = null;
                return task;
            }
        }
    }
}
