using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Firefly.Threading;
using Firefly.Threading.Collections;
using Firefly.Threading.Synchronisation;
using Xunit;
using Semaphore = Firefly.Threading.Synchronisation.Semaphore;
using SpinLock = Firefly.Threading.Synchronisation.SpinLock;
using AggregateException = Firefly.Threading.AggregateException;
using ThreadLocal = Firefly.Threading.Synchronisation.ThreadLocal<string>;

// The crash handler's Application.Exit also stops the task pool (TaskManager hooks ApplicationExit),
// so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Firefly.Tests
{
    /// <summary>Stops the task pool once the threading tests are done, so no thread is left running.</summary>
    public class TaskPoolFixture : IDisposable
    {
        public void Dispose()
        {
            if (TaskManager.Initialized)
            {
                WaitForIdleWorkers();
                TaskManager.Stop(true);
            }
        }

        /// <summary>
        /// Stopping the pool waits on each worker's current task and rethrows its error. A worker
        /// clears its current task only after the task's waiters were released, so a test that
        /// ends on a failing task lets the workers go idle before the pool is replaced.
        /// </summary>
        public static void WaitForIdleWorkers()
        {
            while (TaskManager.ToArray().Any(task => task != null))
                Thread.Sleep(1);
        }
    }

    [CollectionDefinition("Task pool")]
    public class TaskPoolCollection : ICollectionFixture<TaskPoolFixture> { }

    [Collection("Task pool")]
    public class ThreadingTests
    {
        public ThreadingTests()
        {
            // Re-initialising waits on the workers' last tasks and rethrows their errors, so the
            // pool is only replaced when a test changed its size.
            if (TaskManager.Initialized)
                TaskPoolFixture.WaitForIdleWorkers();
            if (!TaskManager.Initialized || TaskManager.ActiveThreadCount != 2)
                TaskManager.Initialize(2);
        }

        [Fact]
        public void DoWorkRunsOnAWorkerAndWaitRethrows()
        {
            Thread runner = null;
            ManualResetEvent ran = new ManualResetEvent(false);
            Task task = Parallel.DoWork(() => { runner = Thread.CurrentThread; ran.Set(); });

            Assert.True(ran.WaitOne(5000));
            task.Wait();
            Assert.NotSame(Thread.CurrentThread, runner);
            Assert.Equal(TaskState.Completed, task.State);

            Task failing = Parallel.DoWork(() => { throw new InvalidOperationException("boom"); });
            Assert.Equal("boom", Assert.Throws<InvalidOperationException>(() => failing.Wait()).Message);

            // A task made replicable after construction runs too.
            int runs = 0;
            Task replicated = new DelegateTask(() => Interlocked.Increment(ref runs)) { Replicable = true };
            replicated.Start();
            replicated.Wait();
            Assert.Equal(TaskState.Completed, replicated.State);
            Assert.True(runs > 0);
        }

        [Fact]
        public void FuturesGiveTheirValues()
        {
            Assert.Equal(42, Parallel.DoWork<int>(() => 6 * 7).Result);
            Assert.Equal(42, Parallel.DoWork<int, int>(x => x * 2, 21).Result);

            TaskCollection<Future<int>> several = Parallel.DoWork<int>(() => 1, () => 2, () => 3);
            several.Wait();
            Assert.Equal(6, several[0].Result + several[1].Result + several[2].Result);
        }

        [Fact]
        public void LoopsVisitEachIndexAndItemOnce()
        {
            int[] visits = new int[1000];
            Parallel.For(0, visits.Length, i => Interlocked.Increment(ref visits[i]));
            Assert.All(visits, v => Assert.Equal(1, v));

            int[] items = new int[500];
            Parallel.ForEach(Enumerable.Range(0, items.Length), i => Interlocked.Increment(ref items[i]));
            Assert.All(items, v => Assert.Equal(1, v));

            int remaining = 300, done = 0;
            Parallel.While(() => Interlocked.Decrement(ref remaining) >= 0, () => Interlocked.Increment(ref done));
            Assert.Equal(300, done);
        }

        [Fact]
        public void StateOverloadsStopEarly()
        {
            int calls = 0;
            Parallel.For(0, 1000000, (i, state) => { Interlocked.Increment(ref calls); if (i >= 10) state.Stop(); });
            Assert.InRange(calls, 11, 1000);

            calls = 0;
            Parallel.ForEach<int, string>(Enumerable.Range(0, 1000000), (i, state) => { Interlocked.Increment(ref calls); state.Stop(); });
            Assert.InRange(calls, 1, 100);

            calls = 0;
            Parallel.While(() => true, state => { if (Interlocked.Increment(ref calls) >= 5) state.Stop(); });
            Assert.InRange(calls, 5, 100);
        }

        [Fact]
        public void ChildrenAndContinuationsCompleteTheirParent()
        {
            int children = 0;
            ManualResetEvent completeRaised = new ManualResetEvent(false);
            Task parent = StartOnWorker(() =>
            {
                for (int i = 0; i < 4; i++)
                    Parallel.DoWork(() => { Thread.Sleep(20); Interlocked.Increment(ref children); });
            }, completeRaised);
            Task antecedent = null;
            ManualResetEvent continued = new ManualResetEvent(false);
            parent.ContinueWith(t => { antecedent = t; continued.Set(); });
            parent.Wait();

            Assert.Equal(4, children);
            Assert.True(completeRaised.WaitOne(5000));
            Assert.True(continued.WaitOne(5000));
            Assert.Same(parent, antecedent);

            // A continuation added after completion, or before the start, gets the antecedent too.
            Task late = null;
            ManualResetEvent lateRan = new ManualResetEvent(false);
            parent.ContinueWith(t => { late = t; lateRan.Set(); });
            Assert.True(lateRan.WaitOne(5000));
            Assert.Same(parent, late);
            Task first = new DelegateTask(() => { });
            ManualResetEvent followed = new ManualResetEvent(false);
            first.ContinueWith(t => followed.Set());
            first.Start();
            Assert.True(followed.WaitOne(5000));

            // A child that finishes while its parent's action still runs does not complete the
            // parent early. The action keeps running rather than blocking (see WaitAll below).
            ManualResetEvent childDone = new ManualResetEvent(false), parentDone = new ManualResetEvent(false);
            bool completedEarly = true;
            Task busyParent = StartOnWorker(() =>
            {
                Parallel.DoWork(() => { childDone.Set(); });
                System.Diagnostics.Stopwatch busy = System.Diagnostics.Stopwatch.StartNew();
                while (!childDone.WaitOne(0) || busy.ElapsedMilliseconds < 50) { }
                completedEarly = parentDone.WaitOne(0);
            }, parentDone);
            busyParent.Wait();
            Assert.False(completedEarly);

            Task failing = StartOnWorker(() =>
            {
                Parallel.DoWork(() => { throw new ArgumentException("child one"); });
                Parallel.DoWork(() => { throw new ArgumentException("child two"); });
            }, new ManualResetEvent(false));
            AggregateException error = Assert.Throws<AggregateException>(() => failing.Wait());
            Assert.Equal(2, error.Exceptions.Length);

            // WaitAll waits on the tasks that the workers are running. The tasks keep running
            // rather than sleep: the daemon swaps out a worker seen blocked in a task, and WaitAll
            // then no longer sees that task.
            int ran = 0;
            Semaphore started = new Semaphore();
            for (int i = 0; i < 2; i++)
                Parallel.DoWork(() =>
                {
                    started.Release();
                    System.Diagnostics.Stopwatch busy = System.Diagnostics.Stopwatch.StartNew();
                    while (busy.ElapsedMilliseconds < 50) { }
                    Interlocked.Increment(ref ran);
                });
            started.Aquire();
            started.Aquire();
            Task.WaitAll();
            Assert.Equal(2, ran);
        }

        [Fact]
        public void CancelledTaskDoesNotRun()
        {
            TaskManager.Initialize(1);
            int counted = TaskManager.TaskCount;
            ManualResetEvent release = new ManualResetEvent(false);
            Task blocker = Parallel.DoWork(() => release.WaitOne());
            bool ran = false;
            Task cancelled = new DelegateTask(() => ran = true);
            cancelled.Start();
            cancelled.Cancel();
            release.Set();
            blocker.Wait();
            Thread.Sleep(50);

            Assert.False(ran);
            Assert.Equal(TaskState.Cancelled, cancelled.State);
            // The cancelled task gave back the count its start took.
            Assert.Equal(counted, TaskManager.TaskCount);
        }

        [Fact]
        public void TaskManagerInitializeStopAndCounts()
        {
            TaskManager.Initialize(3);
            Assert.Equal(3, TaskManager.ActiveThreadCount);

            ManualResetEvent release = new ManualResetEvent(false);
            Task held = Parallel.DoWork(() => release.WaitOne());
            Assert.Equal(1, TaskManager.TaskCount);
            release.Set();
            held.Wait();
            Assert.Equal(0, TaskManager.TaskCount);

            TaskManager.Stop(false);
            Assert.False(TaskManager.Initialized);

            // A worker can stop the pool from inside a task. Its thread ends once the task returns;
            // it is joined, so the next pool does not start while it still runs.
            TaskManager.Initialize(2);
            ManualResetEvent stopped = new ManualResetEvent(false);
            Thread stopper = null;
            Parallel.DoWork(() => { stopper = Thread.CurrentThread; TaskManager.Stop(true); stopped.Set(); });
            Assert.True(stopped.WaitOne(5000));
            Assert.False(TaskManager.Initialized);
            Assert.True(stopper.Join(5000));
            Assert.Throws<RunTimeNotInitializedException>(() => TaskManager.ToArray());
            Assert.Throws<ArgumentOutOfRangeException>(() => TaskManager.Initialize(0));
        }

        [Fact]
        public void PrimitivesHoldUnderConcurrentUse()
        {
            SpinLock spin = new SpinLock();
            Semaphore semaphore = new Semaphore(2);
            ConcurrentStack<int> stack = new ConcurrentStack<int>();
            LazyInit<List<int>> lazy = new LazyInit<List<int>>(() => new List<int>(), LazyInitOptions.DisallowMultipleCreation);
            ThreadLocal local = new ThreadLocal();
            int guarded = 0, inside = 0, maxInside = 0;
            List<int>[] lists = new List<int>[4];
            string[] locals = new string[4];

            Thread[] threads = Enumerable.Range(0, 4).Select(n => new Thread(() =>
            {
                local.Value = "thread " + n;
                for (int i = 0; i < 1000; i++)
                {
                    spin.Aquire();
                    guarded++;
                    spin.Release();
                    stack.Push(n * 1000 + i);
                }
                for (int i = 0; i < 20; i++)
                {
                    semaphore.Aquire();
                    int now = Interlocked.Increment(ref inside);
                    InterlockedMax(ref maxInside, now);
                    Thread.Sleep(1);
                    Interlocked.Decrement(ref inside);
                    semaphore.Release();
                }
                lists[n] = lazy.Value;
                locals[n] = local.Value;
            })).ToArray();
            foreach (Thread t in threads) t.Start();
            foreach (Thread t in threads) t.Join();

            Assert.Equal(4000, guarded);
            Assert.InRange(maxInside, 1, 2);
            Assert.All(lists, l => Assert.Same(lists[0], l));
            Assert.Equal(new[] { "thread 0", "thread 1", "thread 2", "thread 3" }, locals);
            HashSet<int> popped = new HashSet<int>();
            int item;
            while (stack.Pop(out item))
                Assert.True(popped.Add(item));
            Assert.Equal(4000, popped.Count);
        }

        /// <summary>
        /// Starts a task and returns once a worker runs it: children attach to their parent only
        /// when it runs on a worker thread.
        /// </summary>
        static Task StartOnWorker(Firefly.Threading.Action action, ManualResetEvent completed)
        {
            ManualResetEvent onWorker = new ManualResetEvent(false);
            Task task = new DelegateTask(() => { onWorker.Set(); action(); });
            task.TaskComplete += (s, e) => completed.Set();
            task.Start();
            Assert.True(onWorker.WaitOne(5000));
            return task;
        }

        static void InterlockedMax(ref int target, int value)
        {
            int seen;
            while ((seen = target) < value && Interlocked.CompareExchange(ref target, value, seen) != seen) { }
        }
    }
}
