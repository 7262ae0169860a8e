/*
 * Runs a Function<T> as a task and keeps its return value; reading Result before the task has
 * completed blocks in Wait until PerformAction has stored it.
 */
using System;

namespace Firefly.Threading
{
    public class Future<T> : Task
    {
        private Function<T> _function;
        private T _result;

        public T Result 
        { 
            get {
                if (this.State != TaskState.Completed) {
                    Wait();
                }
                return _result; 
            } 
            protected set {
                _result = value;
            }
        }


        /// <summary>
        /// Neither replicable nor attached to a parent, unlike the DelegateTask default.
        /// </summary>
        public Future(Function<T> function) 
        : base(false, false) 
        {
            if (function == null) {
                throw new ArgumentNullException("function");
            }
            _function = function;
        }
        
        protected override void PerformAction() {
            _result = _function();
        }

    }
}
