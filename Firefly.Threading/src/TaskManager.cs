using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Threading;
using Firefly.Threading.Synchronisation;
using Firefly.Threading.Collections;

namespace Firefly.Threading
{
    /// <summary>
    /// Static scheduler with one WorkGroup per worker thread, a shared overflow queue, an equal
    /// number of backup workers, and a daemon that swaps out workers found stalled.
    /// </summary>
    public static class TaskManager
    {
        private static Queue<Worker> _backupWorkers;
        private static Thread _daemon;
        private static bool _workersAsleep;

        private static int _numberOfTasks;

        internal static WorkGroup[] WorkGroups { get; private set; }
        internal static Dictionary<Thread, WorkGroup> WorkGroupLookUp { get; private set; }
        internal static ConcurrentQueue<Task> Tasks { get; private set; }
        internal static bool Closing { get; private set; }
        public static bool Initialized { get; private set; }
        public static int TaskCount { get { return _numberOfTasks; } }
        public static int ActiveThreadCount { get { return WorkGroups.Length; } }
        
        /// <summary>
        /// Runs on first use of any member. It hooks application exit so the threads get stopped,
        /// then starts one worker per processor.
        /// </summary>
        static TaskManager() 
        {
            Application.ApplicationExit += ApplicationExit;        
            Initialize(Environment.ProcessorCount);
        }

        // Fired when the Application exits. May be forceful or from Dispose.
        // In that case the backup threadpool must be shutdown
        private static void ApplicationExit(object sender, EventArgs e) 
        {             
            Stop(true);
        }

        // Create all the workers and backup staff. 
        public static void Initialize(int numberOfThreads) 
        {
            // At least one worker thread is required.
            if (numberOfThreads < 1) {
                throw new ArgumentOutOfRangeException("numberOfThreads", "cannot be < 1");
            }
            // Re-initialising first stops the current pool and waits on its tasks.
            if (Initialized)
                Stop(true);

            WorkGroupLookUp = new Dictionary<Thread, WorkGroup>(numberOfThreads * 2);
            WorkGroups = new WorkGroup[numberOfThreads];
            _backupWorkers = new Queue<Worker>(numberOfThreads);
            Tasks = new ConcurrentQueue<Task>();

            Initialized = true;
            Closing = false;
            _workersAsleep = false;

            // Create workers and WorkGroups
            for (int i = 0; i < numberOfThreads; i++) {
                var workGroup = new WorkGroup(i);
                WorkGroups[i] = workGroup;
                // This lets a worker thread find its own group from Thread.CurrentThread.
                WorkGroupLookUp[workGroup.Worker.Thread] = workGroup;
            }

            // Same for backup threads, but without workgroups;
            for (int i = 0; i < numberOfThreads; i++) {
                var backupWorker = new Worker();
                // Backup threads map to null, so FindMyGroup gives them no group, the same as for
                // outside threads.
                WorkGroupLookUp[backupWorker.Thread] = null;
                _backupWorkers.Enqueue(backupWorker);
                backupWorker.Start();
            }

            // Every group and backup is registered before any worker starts, so a starting worker
            // sees a complete WorkGroups array and lookup.
            for (int i = 0; i < numberOfThreads; i++) {
                WorkGroups[i].Worker.Sleep.Set();
                WorkGroups[i].Worker.Start();
            }

            _daemon = new Thread(MaintainWorkers);
            _daemon.Name = "TaskManager Daemon";
            _daemon.Start();
        }

        // Periodically check the threads and see if they are ready to recieve tasks with non-recursive definitions.
        private static void MaintainWorkers() 
        {
            // A daemon replaced by a later Initialize ends too, even if it never saw Closing.
            while (!Closing && _daemon == Thread.CurrentThread) {
                // The 10 ms pass interval means a stalled worker is replaced after two consecutive
                // sightings, roughly 10 to 20 ms.
                Thread.Sleep(10); // Sleep time should approximately equal the response time of what SHOULD take
                                  // a job of the backup queue.

                ThreadSleepManager.TransparentWait(); 

                for (int i = 0; i < WorkGroups.Length; i++) {
                    Worker worker = WorkGroups[i].Worker;
                    
                    // Is the thread still running
                    if (worker.Thread.ThreadState != System.Threading.ThreadState.Running && worker.IsProcessing) {
                        // If it is blocked, replace it, else set it to blocked and check again later. All
                        // serious operations are implemented through Event calls. The only chance to be
                        // blocked is that it is Busy Polling.

                        if (worker.IsBlocked) {
                            ReplaceWorker(WorkGroups[i]);
                        } else {
                            // The first sighting only marks the worker. A second consecutive
                            // sighting replaces it.
                            worker.IsBlocked = true;
                        }
                    } else {
                        // Any pass in which the worker is running or idle clears the mark, so only
                        // consecutive sightings count.
                        worker.IsBlocked = false;
                    }
                }
            }
        }

        // Replaces a thread who has been busy polling for a certain amount of time (The sleep time)
        private static void ReplaceWorker(WorkGroup workGroup) 
        {
            // This takes the same lock as Stop, so a replacement never interleaves with shutdown.
            // The Closing check stops swaps once Stop has begun.
            lock (_backupWorkers) {
                if (Closing) { return; }

                // The old worker is enqueued before the Dequeue, so the queue is never empty
                // there. Because it is FIFO, the old worker goes to the back and a longer-waiting
                // backup takes over.
                workGroup.Worker.Sleep.Reset();
                _backupWorkers.Enqueue(workGroup.Worker);
                WorkGroupLookUp[workGroup.Worker.Thread] = null;

                workGroup.Worker = _backupWorkers.Dequeue();
                WorkGroupLookUp[workGroup.Worker.Thread] = workGroup;

                workGroup.Worker.IsBlocked = false;
                workGroup.Worker.Sleep.Set();
            }
        }

        /// <summary>
        /// With waitOnTasks true, this waits until no other group has a current task. With false,
        /// it sets Closing first and waits only on the tasks current at that moment. The caller's
        /// own group is skipped, so a worker can call Stop without waiting on itself.
        /// </summary>
        public static void Stop(bool waitOnTasks) 
        {
            lock (_backupWorkers) {
                var group = FindMyGroup(Thread.CurrentThread);

                if (waitOnTasks) {
                    WaitAll(group); // Wait on other tasks than ourselves.
                    Closing = true; // Important for the Daemon
                } else {
                    Closing = true;
                    for (int i = 0; i < WorkGroups.Length; i++) {
                        if (WorkGroups[i] == group) continue;
                        Task task = WorkGroups[i].Worker.CurrentTask;
                        if (task != null) task.Wait();
                    }
                } // Now it is guaranteed that all workers except ourself is done.
                // The daemon is not certain to have been stopped.

                ThreadSleepManager.WakeThreads(WorkGroups.Length * 2);

                // Each backup's current task is waited on before its thread is aborted.
                while (_backupWorkers.Count > 0) {
                    var backupWorker = _backupWorkers.Dequeue();
                    Task task = backupWorker.CurrentTask;
                    if (task != null) task.Wait();
                    backupWorker.Thread.Abort(); // No one gets out alive
                }           

                // Stop all Workers
                for (int i = 0; i < WorkGroups.Length; i++) {
                    // Blocks until every other worker thread has returned; a worker calling Stop
                    // does not join itself.
                    if (WorkGroups[i] == group) continue;
                    WorkGroups[i].Worker.Thread.Join();
                }

                // Deny further access to tasks
                Initialized = false;
            }
        }

        internal static void WaitAll(WorkGroup workGroup) 
        {
            // Waiting on one task lets other workers pick up new ones, so passes repeat until one
            // finds every other group idle.
            while (WorkDone(workGroup) == false) {
                for (int i = 0; i < WorkGroups.Length; i++) { // No need to use task manager tls lookup;
                    if (WorkGroups[i] == workGroup) continue;
                    Task task = WorkGroups[i].Worker.CurrentTask;
                    if (task != null) task.Wait();
                }
            }        
        }  

        private static bool WorkDone(WorkGroup workGroup) 
        {
            for (int i = 0; i < WorkGroups.Length; i++) {
                if (WorkGroups[i] == workGroup) continue;
                if (WorkGroups[i].Worker.CurrentTask != null) return false;
            }
            return true;
        }

        internal static WorkGroup FindMyGroup(Thread thread) 
        {
            // After Stop, every thread gets null.
            if (!Initialized) return null; // Someone has called Dispose.
            if (WorkGroupLookUp.ContainsKey(thread)) {
                return WorkGroupLookUp[thread];
            }
            return null;
        }

        internal static void AddTask(Task task) 
        {
            if (!Initialized)
                throw new RunTimeNotInitializedException();

            Tasks.Enqueue(task);
        }

        /// <summary>
        /// Steals from the other groups in index order, and falls back to the shared queue only
        /// when none of them yields a task.
        /// </summary>
        internal static Task GetTask(WorkGroup workGroup) 
        {
            Task task = null; 

            for (int i = 0; i < WorkGroups.Length; i++) {
                var wg = WorkGroups[i];

                if (wg == workGroup) continue;

                task = wg.Tasks.Steal();
                if (task != null) {
                    return task;
                }
            }

            Tasks.TryDequeue(out task);

            return task;
        }

        internal static void IncrementTaskCount()
        {
            // Interlocked because tasks are counted from several threads at once.
            Interlocked.Increment(ref _numberOfTasks);
        }

        internal static void DecrementTaskCount() 
        {
            Interlocked.Decrement(ref _numberOfTasks);
        }

        /// <summary>
        /// A snapshot of each group's current task, one entry per group, with null for idle
        /// workers.
        /// </summary>
        public static Task[] ToArray() 
        {
            if (!Initialized) {
                throw new RunTimeNotInitializedException();
            } else {
                var taskArray = new Task[WorkGroups.Length];
                for (int i = 0; i < WorkGroups.Length; i++) {
                    taskArray[i] = WorkGroups[i].Worker.CurrentTask;
                }
                return taskArray;
            }
        }

    }
}
