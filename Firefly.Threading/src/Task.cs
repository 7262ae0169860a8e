/*
 * Schedules units of work across work groups and tracks each through Started, Executing and then
 * Completed or Cancelled. Start puts the task on the starting worker's group stack or on the
 * shared TaskManager queue, records it as a child of the worker's current task when attached, and
 * raises the global task count; worker threads or a waiting caller then call Execute, which runs
 * PerformAction. Completion is decided in CheckCompletion under _syncLock: once no thread is
 * inside the action and every child has ended, EndExecution lowers the count, raises TaskComplete,
 * releases waiters, starts continuations and rechecks the parent. Wait runs the task inline if it
 * can, otherwise blocks or helps, then waits on children and rethrows errors. During one start, a
 * replicable task may be run by a thread of each work group.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Firefly.Threading.Synchronisation;

using Trace = System.Diagnostics.Trace;
using SpinLock = Firefly.Threading.Synchronisation.SpinLock;

namespace Firefly.Threading
{
    public abstract class Task
    {
        public event EventHandler TaskComplete;

        /// <summary>
        /// In ordinary runs this is a 0/1 claim taken with Interlocked.Exchange, so that one thread
        /// runs the action; in replicable runs it counts the threads currently executing it.
        /// </summary>
        private volatile int _executing;
        /// <summary>
        /// The threads inside PerformAction. While any is, a finishing child's completion check
        /// leaves this task running.
        /// </summary>
        private volatile int _performing;
        /// <summary>
        /// Created signalled, so waiting on a task that was never started returns at once; Start
        /// resets it, and EndExecution and Cancel set it.
        /// </summary>
        private ManualResetEvent _wait;

        /// <summary>
        /// _syncLock serialises Start, Cancel and CheckCompletion; _continueWithLock guards the
        /// continuation list between ContinueWith and EndExecution.
        /// </summary>
        private SpinLock _syncLock;
        private SpinLock _continueWithLock;

        /// <summary>
        /// Each continuation takes a Task argument and is started with this task once it completes.
        /// </summary>
        private LazyInit<List<Task<Task>>> _continueWith;

        private LazyInit<List<Task>> _children;
        /// <summary>
        /// One flag per work group, set to true once a thread of that group has run the current
        /// replicable start.
        /// </summary>
        private Dictionary<WorkGroup, bool> _replicableExecutions;
        private LazyInit<List<Exception>> _childErrors;
        private volatile TaskState _state;

        public Exception Error { get; private set; }

        public bool Replicable { get; set; }

        public TaskState State
        {
            get { return _state; }
        }

        public Task Parent
        {
            get;
            internal set;
        }

        public bool AttachToParent
        {
            get;
            private set;
        }

        public Task()
            : this(false, true)
        {
        }

        public Task(bool replicable, bool attachToParent)
        {
            AttachToParent = attachToParent;
            Replicable = replicable;
            _state = TaskState.None;

            _wait = new ManualResetEvent(true);
        }

        protected abstract void PerformAction();

        /// <summary>
        /// Returns false only when another thread holds the task: either a non-replicable task that
        /// is already claimed, or a replicable one whose other runners are still inside the action.
        /// True means this call ran the task or there was nothing to run.
        /// </summary>
        internal bool Execute()
        {
            if (Replicable)
            {
                return ReplicableExecution();
            }
            else if (Interlocked.Exchange(ref _executing, 1) == 0)
            {
                // The claim succeeded but the task is not Started, for example because it was
                // cancelled, already completed or never started, so the claim is dropped and
                // nothing runs.
                if (_state != TaskState.Started)
                {
                    _executing = 0;
                    return true;
                }
                _state = TaskState.Executing;

                Interlocked.Increment(ref _performing);
                try
                {
                    PerformAction();
                }
                catch (Exception e)
                {
                    Error = e;
                    Trace.Fail("Exception thrown from Task: " + this.ToString(), e.ToString());
                }
                Interlocked.Decrement(ref _performing);

                // _performing is decremented first so that this check no longer counts this thread
                // as inside the action.
                CheckCompletion();
                _executing = 0;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Each work-group thread may run the action once per start, guarded by its group's flag;
        /// threads outside every group are not tracked. Overlapping runners share _executing, and
        /// only the one that brings it back to zero checks completion and returns true. Example:
        /// two groups overlap and the count goes 1, then 2; the first to finish drops it to 1 and
        /// returns false, and the second drops it to 0 and calls CheckCompletion.
        /// </summary>
        private bool ReplicableExecution()
        {
            if (_state == TaskState.Cancelled || _state == TaskState.Completed)
            {
                return true;
            }

            WorkGroup group = TaskManager.FindMyGroup(Thread.CurrentThread);
            if (group != null)
            {
                if (_replicableExecutions[group])
                {
                    return true;
                }

                _replicableExecutions[group] = true;
            }

            Interlocked.Increment(ref _executing);

            _state = TaskState.Executing;

            Interlocked.Increment(ref _performing);
            try
            {
                PerformAction();
            }
            catch (Exception e)
            {
                // Unlike the plain path there is no trace here, and when several runners throw,
                // the last assignment is the one that remains.
                Error = e;
            }
            Interlocked.Decrement(ref _performing);

            if (Interlocked.Decrement(ref _executing) == 0)
            {
                CheckCompletion();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs only inside CheckCompletion, under _syncLock, and at most once per start. The state
        /// becomes Completed before handlers and waiters see it, and before the continuation lock
        /// is taken.
        /// </summary>
        private void EndExecution()
        {
            TaskManager.DecrementTaskCount();
            _state = TaskState.Completed;

            // Handlers run on the thread that ended the task, before waiters blocked on _wait are
            // released.
            OnCompleted();

            _wait.Set();

            try
            {
                // The state was set to Completed before this lock, and ContinueWith tests the
                // state under the same lock, so each continuation is either in this list or
                // started directly, never both and never lost.
                _continueWithLock.Aquire();

                if (_continueWith.HasValue)
                {
                    var list = _continueWith.Value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i].Start(this);
                    }

                    // Cleared so each continuation runs once; a later restart of this task does
                    // not start them again.
                    list.Clear();
                }
            }
            finally
            {
                _continueWithLock.Release();
            }

            if (Parent != null)
            {
                // Checked last so that the parent sees this child as Completed; the parent's lock
                // is taken while this task's lock is still held.
                Parent.CheckCompletion();
            }
        }

        private void CheckCompletion()
        {
            try
            {
                _syncLock.Aquire();

                // Ensures EndExecution, and its task-count decrement, runs at most once per start.
                // A child that finishes while this task's action still runs leaves completion to
                // the action's own end.
                if (_state == TaskState.Completed || _state == TaskState.Cancelled || _performing != 0)
                {
                    return;
                }

                // Example: the action ends while one child is still Executing, so complete stays
                // false and nothing happens; when that child ends, its EndExecution calls this
                // again and the parent completes.
                bool complete = true;

                if (_children.HasValue)
                {
                    var list = _children.Value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        var t = list[i];
                        if (t._state != TaskState.Completed && t._state != TaskState.Cancelled)
                        {
                            complete = false;
                            break;
                        }
                    }
                }

                if (complete)
                {
                    EndExecution();
                }
            }
            finally
            {
                _syncLock.Release();
            }
        }

        /// <summary>
        /// Specify a task that continues with this after completion.
        /// </summary>
        /// <param name="task">The task to continue with.</param>
        public void ContinueWith(Task<Task> task)
        {
            try
            {
                _continueWithLock.Aquire();

                // A continuation added late is started at once, with this task as its argument.
                if (_state == TaskState.Completed)
                {
                    task.Start(this);
                }
                else
                {
                    _continueWith.Value.Add(task);
                }
            }
            finally
            {
                _continueWithLock.Release();
            }
        }

        /// <summary>
        /// The delegate is wrapped in a task and returned, so the caller can wait on the
        /// continuation itself.
        /// </summary>
        public DelegateTask<Task> ContinueWith(Action<Task> action)
        {
            DelegateTask<Task> task = new DelegateTask<Task>(action);
            ContinueWith(task);

            return task;
        }

        public Future<T, Task> ContinueWith<T>(Function<T, Task> action)
        {
            Future<T, Task> task = new Future<T, Task>(action);
            ContinueWith(task);

            return task;
        }

        /// <summary>
        /// Starts a Task.
        /// </summary>
        public virtual void Start()
        {
            try
            {
                _syncLock.Aquire();

                // A Completed or Cancelled task passes this test and can be started again, with
                // Error and Parent reset for the new run.
                if (_state == TaskState.Started || _state == TaskState.Executing)
                {
                    return;
                }
                _wait.Reset();
                Error = null;
                _state = TaskState.Started;
                Parent = null;

                // Balanced by the decrement in EndExecution, or in Cancel.
                TaskManager.IncrementTaskCount();

                // Continuations added before the start stay; EndExecution runs and clears them.
                int threads = 1;

                if (Replicable)
                {
                    // Holds one flag per work group recording whether that group has already run
                    // this start. It is made on the first replicable start, so a task made
                    // replicable after construction gets it too.
                    if (_replicableExecutions == null)
                    {
                        _replicableExecutions = new Dictionary<WorkGroup, bool>(TaskManager.WorkGroups.Length);
                    }

                    for (int i = 0; i < TaskManager.WorkGroups.Length; i++)
                    {
                        _replicableExecutions[TaskManager.WorkGroups[i]] = false;
                    }

                    for (int i = 0; i < TaskManager.WorkGroups.Length; i++)
                    {
                        TaskManager.WorkGroups[i].Worker.ReplicableTask = this;
                    }

                    // Example: with 4 work groups, 8 is passed to WakeThreads; for a
                    // non-replicable task, 1 is passed.
                    threads = TaskManager.WorkGroups.Length * 2;
                }

                // From a worker thread the task goes on that group's own stack and may attach to
                // the worker's current task, which then waits for it in CheckCompletion; from any
                // other thread it goes on the shared queue.
                WorkGroup group = TaskManager.FindMyGroup(Thread.CurrentThread);
                if (group != null)
                {
                    group.Tasks.Push(this);

                    if (AttachToParent)
                    {
                        group.Worker.CurrentTask._children.Value.Add(this);
                        Parent = group.Worker.CurrentTask;
                    }
                }
                else
                {
                    TaskManager.Tasks.Enqueue(this);
                }

                ThreadSleepManager.WakeThreads(threads);
            }
            finally
            {
                _syncLock.Release();
            }
        }

        /// <summary>
        /// Waits for the task to complete.
        /// </summary>
        public void Wait()
        {
            Wait(false);
        }

        /// <summary>
        /// Waits for the task to complete.
        /// </summary>
        /// <param name="doExtraWork">Specifies if extra work off the main task pool should be done.</param>
        public void Wait(bool doExtraWork)
        {
            // A task waiting on itself from inside its own action would never see its own
            // completion.
            if (CurrentTask == this)
            {
                throw new InvalidOperationException("A task cannot wait on itself.");
            }

            if (_state != TaskState.Completed && _state != TaskState.Cancelled)
            {
                var group = TaskManager.FindMyGroup(Thread.CurrentThread);

                // The caller first tries to run the task itself. If another thread holds it, a
                // thread outside every work group blocks on _wait, optionally helping from the
                // shared queue first; a worker thread instead runs tasks from its own group while
                // this task is Executing, and does not block on _wait.
                if (!Execute())
                {
                    if (group == null)
                    {
                        if (doExtraWork && ShouldWork())
                        {
                            FindExtraWork();
                        }

                        _wait.WaitOne();
                    }
                    else
                    {
                        FindExtraWork(group);
                    }
                }
            }

            // Reached even when the task had already ended, so child failures still reach this
            // caller.
            if (_children.HasValue)
            {
                WaitOnChildren(doExtraWork);
            }

            if (Error != null)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Spins on the shared pool without sleeping while this task is Executing, passing null as
        /// the group.
        /// </summary>
        private void FindExtraWork()
        {
            Task task = null;

            while (_state == TaskState.Executing)
            {
                task = TaskManager.GetTask(null);
                if (task != null)
                {
                    task.Execute();
                }
            }
        }

        private void FindExtraWork(WorkGroup workGroup)
        {
            Task task = null;

            while (_state == TaskState.Executing)
            {
                task = workGroup.GetTask();
                if (task != null)
                {
                    // CurrentTask is swapped for the run, so tasks the helper starts attach to it,
                    // and is then restored for the waiting task.
                    Task previous = workGroup.Worker.CurrentTask;
                    workGroup.Worker.CurrentTask = task;
                    task.Execute();
                    workGroup.Worker.CurrentTask = previous;
                }
            }
        }

        private bool ShouldWork()
        {
            // Example: 3 work groups on 4 processors gives true; 4 groups on 4 gives false.
            return TaskManager.WorkGroups.Length < Environment.ProcessorCount;
        }

        /// <summary>
        /// Every child is waited on, even after one throws. The children's errors are gathered
        /// first, followed by this task's own Error, into one AggregateException that replaces
        /// Error. Example: two failing children plus a failed action give three inner exceptions,
        /// with the action's last.
        /// </summary>
        private void WaitOnChildren(bool doExtraWork)
        {
            bool error = false;

            var list = _children.Value;
            for (int i = 0; i < list.Count; i++)
            {
                var t = list[i];
                try
                {
                    t.Wait(doExtraWork);
                }
                catch (Exception e)
                {
                    _childErrors.Value.Add(e);
                    error = true;
                }
            }

            if (error)
            {
                if (Error != null)
                {
                    _childErrors.Value.Add(Error);
                }

                Error = new AggregateException(_childErrors.Value.ToArray());
            }
        }

        public void Cancel()
        {
            try
            {
                _syncLock.Aquire();
                // A started task that has not completed gives back the count its Start took.
                if (_state == TaskState.Started || _state == TaskState.Executing)
                {
                    TaskManager.DecrementTaskCount();
                }
                // Only the state changes: an action already running goes on, and its
                // CheckCompletion then skips EndExecution, so TaskComplete is not raised and
                // continuations are not started.
                _state = TaskState.Cancelled;

                // Lets a parent that is waiting only on this child complete.
                if (Parent != null)
                {
                    Parent.CheckCompletion();
                }

                _wait.Set();
            }
            finally
            {
                _syncLock.Release();
            }

            // The task is already Cancelled, so it is not run here; this only waits on any
            // children and rethrows a stored Error.
            Wait();
        }

        protected void OnCompleted()
        {
            if (TaskComplete != null)
            {
                TaskComplete(this, null);
            }
        }

        /// <summary>
        /// Null on threads that belong to no work group.
        /// </summary>
        public static Task CurrentTask
        {
            get
            {
                if (TaskManager.WorkGroupLookUp.ContainsKey(Thread.CurrentThread))
                {
                    return TaskManager.WorkGroupLookUp[Thread.CurrentThread].Worker.CurrentTask;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Passes the caller's group, or null when called from a thread outside every group.
        /// </summary>
        public static void WaitAll()
        {
            TaskManager.WaitAll(TaskManager.FindMyGroup(Thread.CurrentThread));
        }
    }
}
