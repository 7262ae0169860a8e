/*
 * Runs a given Action as the body of a Task; the one-argument constructor makes it non-replicable
 * and attached to a parent when started from a worker thread.
 */
using System;

namespace Firefly.Threading
{
    public class DelegateTask : Task
    {
        public Action Action
        {
            get;
            protected set;
        }

        public DelegateTask(Action action)
            : this(action, false, true)
        {
        }

        public DelegateTask(Action action, bool replicable, bool attachToParent)
            : base(replicable, attachToParent)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            this.Action = action;
        }

        protected override void PerformAction()
        {
            this.Action();
        }
    }
}
