/*
 * A task whose action hands control to the pipeline it was built with by calling that pipeline's
 * Process method.
 */
namespace Firefly.Threading.Collections
{
    internal class Worker<T> : Task
    {
        private Pipeline<T> _pipeline;

        public Worker(Pipeline<T> pipeline)
            : base(true, false)
        {
            _pipeline = pipeline;
        }

        protected override void PerformAction()
        {
            _pipeline.Process();
        }
    }
}
