/*
 * A task that applies a function to the task's Argument and keeps the returned value; reading
 * Result waits on the task first unless it has already completed.
 */
namespace Firefly.Threading
{
    using System;

    public class Future<R, T> : Task<T>
    {
        private Function<R, T> _function = null;
        private R _result = default(R);

        public R Result
        {
            get
            {
                // Any state other than Completed, including Cancelled, goes through Wait before
                // the stored value is returned.
                if (State != TaskState.Completed)
                {
                    Wait();
                }

                return _result;
            }
            protected set { _result = value; }
        }

        public Future(Function<R, T> function)
            : base(false, false)
        {
            if (function == null) throw new ArgumentNullException("function");

            _function = function;
        }

        protected override void PerformAction()
        {
            // The task's Argument becomes the function's input.
            _result = _function(Argument);
        }
    }
}
