/*
 * Starts delegates as tasks and runs parallel loops on them. The DoWork overloads build a
 * DelegateTask or Future, start it (with its argument when one is given) and return it; the array
 * forms start every task before wrapping them in a TaskCollection. For, While and ForEach each
 * build one closure over shared loop state, start it through DoWork with replicable true and
 * attachToParent false, and block on Wait, so the closure is written to let any number of
 * concurrent runs share the work. A ParallelState passed to the body lets any iteration end the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Firefly.Threading {

	public static class Parallel
	{
		public static DelegateTask DoWork(Action action, bool replicable, bool attachToParent) 
		{			
			var task = new DelegateTask(action, replicable, attachToParent);
			task.Start();
			return task;
		}

		public static DelegateTask DoWork(Action action)
		{
			return DoWork(action, false, true);
		}

		public static TaskCollection<DelegateTask> DoWork(params Action[] actions) 
		{
			DelegateTask[] tasks = new DelegateTask[actions.Length];
			
			for (int i = 0; i < actions.Length; i++)
            {
				tasks[i] = new DelegateTask(actions[i]);
				tasks[i].Start();
			}
			return new TaskCollection<DelegateTask>(tasks);
		}

		public static DelegateTask<T> DoWork<T>(Action<T> action, T argument, bool replicable, bool attachToParent) 
		{			
			var task = new DelegateTask<T>(action, replicable, attachToParent);
            task.Start(argument);
			return task;
		}

        public static DelegateTask<T> DoWork<T>(Action<T> action, T argument)
		{
			return DoWork<T>(action, argument, false, true);
		}

        /// <summary>
        /// arguments is indexed in step with actions, so it needs at least actions.Length entries;
        /// argument i goes to action i.
        /// </summary>
        public static TaskCollection<DelegateTask<T>> DoWork<T>(Action<T>[] actions, T[] arguments) 
		{
			var tasks = new DelegateTask<T>[actions.Length];
			
			for (int i = 0; i < actions.Length; i++) {
				tasks[i] = new DelegateTask<T>(actions[i]);
                tasks[i].Start(arguments[i]);
			}
			return new TaskCollection<DelegateTask<T>>(tasks);
		}

		public static Future<T> DoWork<T>(Function<T> function) 
		{			
			var task = new Future<T>(function);
			task.Start();
			return task;
		}

		public static TaskCollection<Future<T>> DoWork<T>(params Function<T>[] functions) 
		{
			var tasks = new Future<T>[functions.Length];
			
			for (int i = 0; i < functions.Length; i++) {
				tasks[i] = new Future<T>(functions[i]);
				tasks[i].Start();
			}
			return new TaskCollection<Future<T>>(tasks);
		}

        public static Future<T, P> DoWork<T, P>(Function<T, P> function, P argument)
		{
			var task = new Future<T, P>(function);
            task.Start(argument);
			return task;
		}

		public static TaskCollection<Future<T, P>> DoWork<T, P>(Function<T, P>[] functions, P[] arguments) 
		{
			var tasks = new Future<T, P>[functions.Length];
			
			for (int i = 0; i < functions.Length; i++) {
				tasks[i] = new Future<T, P>(functions[i]);
                tasks[i].Start(arguments[i]);
			}
			return new TaskCollection<Future<T, P>>(tasks);
		}

        public static void For(int startInclusive, int endExclusive, Action<int> action) 
		{
			if (action == null) 
				throw new ArgumentNullException("action");

			// The counter starts one below the range so the first Interlocked.Increment hands out
			// startInclusive. For For(0, 3): i is -1, increments return 0, 1 and 2 to whichever
			// runs ask, and the next returns 3, which ends every run.
			int i = startInclusive - 1;
			
			// An empty or reversed range returns without starting a task.
			if (startInclusive >= endExclusive)
				return;

			Action call = delegate() {
				int index;
				// Each increment gives an index to exactly one run, so no index is done twice or
				// skipped while the range lasts.
				while ((index = Interlocked.Increment(ref i)) < endExclusive) {
					action.Invoke(index);
				}
			};

			DoWork(call, true, false).Wait();
		}
		
		public static void For(int startInclusive, int endExclusive, Action<int, ParallelState> action) 
		{
			if (action == null) {
				throw new ArgumentNullException("action");
			}
			int i = startInclusive - 1;
			if (startInclusive >= endExclusive) return;
			// One state object is shared by all runs, so a Stop from any iteration is seen by
			// every other.
			ParallelState state = new ParallelState();

			Action call = delegate() {
				int index;
				// The counter is bumped before the stop check, so an index taken after Stop is
				// dropped; iterations already inside action still finish.
				while ((index = Interlocked.Increment(ref i)) < endExclusive && !state.IsStopped) {
					action.Invoke(index, state);
				}
			};

			DoWork(call, true, false).Wait();
		}
		
		public static void For<TState>(int startInclusive, int endExclusive, Action<int, ParallelState<TState>> action) 
		{
			if (action == null) {
				throw new ArgumentNullException("action");
			}
			int i = startInclusive - 1;
			if (startInclusive >= endExclusive) return;
			var state = new ParallelState<TState>();
			
			Action call = delegate() {
				int index;
				while ((index = Interlocked.Increment(ref i)) < endExclusive && !state.IsStopped)
					action.Invoke(index, state);
			};
			
			DoWork(call, true, false).Wait();
			
		}
		
		public static void While(Function<bool> condition, Action action) 
		{
			if (action == null) {
				throw new ArgumentNullException("action");
			}
			if (condition == null) {
				throw new ArgumentNullException("condition");
			}
			ParallelState running = new ParallelState();
			
			Action call = delegate() {
				try {
					// A run leaving the loop, by a false condition or an exception, calls Stop in
					// finally, so the other runs end after their current action.
					while (condition() && !running.IsStopped) {
						action();
					}
				} finally {
					running.Stop();
				}
				
			};
			
			DoWork(call, true, false).Wait();
		}

		public static void While(Function<bool> condition, Action<ParallelState> action) 
		{
			if (action == null) {
				throw new ArgumentNullException("action");
			}
			if (condition == null) {
				throw new ArgumentNullException("condition");
			}
			ParallelState state = new ParallelState();

			Action call = delegate {
				try {
					// Here IsStopped is tested first, so condition is not evaluated again once any
					// run has stopped.
					while (!state.IsStopped && condition()) {
						action(state);
					}
				} finally {
					state.Stop();
				}
			};

			DoWork(call, true, false).Wait();
		}
		
		public static void While<TState>(Function<bool> condition, Action<ParallelState<TState>> action) 
		{
			if (action == null) {
				throw new ArgumentNullException("action");
			}
			if (condition == null) {
				throw new ArgumentException("condition");
			}
			var state = new ParallelState<TState>();

			Action call = delegate() {
				try {
					while (!state.IsStopped && condition())
						action(state);
				} finally {
					state.Stop();
				}
			};

			DoWork(call, true, false).Wait();
		}
		
		public static void ForEach<T>(IEnumerable<T> collection, Action<T> action) 
		{
			
			if (collection == null)
				throw new ArgumentException("collection");
			if (action == null)
				throw new ArgumentException ("action");
			object syncLock = new object();
			var enumerator = collection.GetEnumerator();
			
			Action call = delegate() {
				// element and hasNext are locals of each run, so runs do not share them.
				T element = default(T);
				bool hasNext = true;
				while (hasNext) {
					// MoveNext and Current are read as one step under the lock, so each element
					// reaches exactly one run; action runs outside the lock and may run
					// concurrently with others.
					lock (syncLock) {
						hasNext = enumerator.MoveNext();
						if (hasNext) element = enumerator.Current;
					}
					if (hasNext) action.Invoke(element);
				}
			};
			
			DoWork(call, true, false).Wait();
			// The shared enumerator is disposed only after Wait returns.
			enumerator.Dispose();
		}
		
		public static void ForEach<T>(IEnumerable<T> collection, Action<T, ParallelState> action) 
		{
			if (collection == null) {
				throw new ArgumentException("collection");
			}
			if (action == null) {
				throw new ArgumentException ("action");
			}
			
			var syncLock = new object();
			var enumerator = collection.GetEnumerator();
			var state = new ParallelState();

			Action call = delegate {
				T element = default(T);
				bool hasUnstoppedNext = true;
				while (hasUnstoppedNext) {
					lock (syncLock) {
						// MoveNext runs before the stop check, so after Stop one more element may
						// be fetched and then dropped.
						hasUnstoppedNext = enumerator.MoveNext() && !state.IsStopped;
						if (hasUnstoppedNext) element = enumerator.Current;
					}
					if (hasUnstoppedNext) action(element, state);
				}
			};

			DoWork(call, true, false).Wait();
			enumerator.Dispose();
		}

		public static void ForEach<T, TState>(IEnumerable<T> collection, Action<T, ParallelState<TState>> action) 
		{
			if (collection == null) {
				throw new ArgumentException("collection");
			}
			if (action == null) {
				throw new ArgumentException ("action");
			}
			
			var syncLock = new object();
			var enumerator = collection.GetEnumerator();
			var state = new ParallelState<TState>();

			Action call = delegate {
				T element = default(T);
				bool hasUnstoppedNext = true;
				while (hasUnstoppedNext) {
					lock (syncLock) {
						hasUnstoppedNext = enumerator.MoveNext() && !state.IsStopped;
						if (hasUnstoppedNext) element = enumerator.Current;
					}
					if (hasUnstoppedNext) action(element, state);
				}
			};
			
			DoWork(call, true, false).Wait();
			enumerator.Dispose();
		}
   }

}
