using System.Threading;
using Firefly.Threading.Synchronisation;

namespace Firefly.Threading
{
    /// <summary>
    /// The thread of a WorkGroup. It runs while its Sleep gate is set: it takes the replicable task
    /// or its group's next task (stolen from other groups when its own are gone), runs it, and
    /// sleeps through the ThreadSleepManager when there is nothing to do. It ends when the
    /// TaskManager closes.
    /// </summary>
    internal sealed class Worker
    {
        private readonly ThreadSleepManager _sleepManager = new ThreadSleepManager();
        private volatile bool _isProcessing;
        private volatile bool _isBlocked;
        private volatile Task _currentTask;
        private volatile Task _replicableTask;

        public Thread Thread { get; private set; }
        /// <summary>The gate: set while the worker serves a group, reset while it is a backup.</summary>
        public ManualResetEvent Sleep { get; private set; }
        public bool IsProcessing { get { return _isProcessing; } set { _isProcessing = value; } }
        /// <summary>Marked by the TaskManager daemon when the worker was seen stalled.</summary>
        public bool IsBlocked { get { return _isBlocked; } set { _isBlocked = value; } }
        public Task CurrentTask { get { return _currentTask; } set { _currentTask = value; } }
        public Task ReplicableTask { get { return _replicableTask; } set { _replicableTask = value; } }

        public Worker()
        {
            Sleep = new ManualResetEvent(false);
            Thread = new Thread(Run);
            Thread.Name = "Firefly Worker";
        }

        public void Start()
        {
            Thread.Start();
        }

        private void Run()
        {
            while (!TaskManager.Closing)
            {
                Sleep.WaitOne();
                if (TaskManager.Closing)
                    return;

                Task task = Interlocked.Exchange(ref _replicableTask, null);
                if (task == null)
                {
                    WorkGroup group = TaskManager.FindMyGroup(Thread);
                    if (group != null)
                        task = group.GetTask();
                }

                if (task == null)
                {
                    _sleepManager.Wait();
                    continue;
                }

                IsProcessing = true;
                CurrentTask = task;
                task.Execute();
                CurrentTask = null;
                IsProcessing = false;
            }
        }
    }
}
