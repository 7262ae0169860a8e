/*
 * Runs an Action<T> as a task: Task<T>.Start(argument) stores the argument, and PerformAction
 * later passes that stored Argument to the delegate.
 */
using System;

namespace Firefly.Threading
{
    public class DelegateTask<T> : Task<T>
    {
        public Action<T> Action {get; protected set;}


        public DelegateTask(Action<T> action, bool replicable, bool attachToParent) 
        : base(replicable, attachToParent) 
        {
            if (action == null) {
                throw new ArgumentNullException("action");
            }
            this.Action = action;
        }

        /// <summary>
        /// Defaults to not replicable and attached to the parent task.
        /// </summary>
        public DelegateTask(Action<T> action) 
        : this(action, false, true)
        { }

        protected override void PerformAction() {
            Action(Argument);
        }

        public override string ToString() 
        {
            return string.Format("Task ({0})", Action.Method);
        }
    }
}
