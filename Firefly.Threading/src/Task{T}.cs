/*
 * Adds a typed argument to a task: the argument is stored before the base Start runs, so
 * PerformAction overrides can read it.
 */
namespace Firefly.Threading
{
    public abstract class Task<T> : Task
    {
        public T Argument { get; private set; }

        public Task() : base() 
        {
        }

        public Task(bool replicable, bool attachToParent) 
            : base(replicable, attachToParent)
        {
        }

        public void Start(T argument) 
        {
            Argument = argument;
            base.Start();
        }

        public override void Start() 
        {
            // Clears any earlier argument.
            Argument = default(T);
            base.Start();
        }
    }
}
