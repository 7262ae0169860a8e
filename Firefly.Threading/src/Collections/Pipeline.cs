using System.Collections.Concurrent;

namespace Firefly.Threading.Collections
{
    /// <summary>
    /// Queued items waiting for a processor. Process drains the queue, so several workers can
    /// share one pipeline.
    /// </summary>
    public class Pipeline<T> : IPipeline<T>
    {
        private readonly ConcurrentQueue<T> _work = new ConcurrentQueue<T>();
        private readonly IPipelineProcessor<T> _processor;

        public Pipeline(IPipelineProcessor<T> processor)
        {
            _processor = processor;
        }

        public void AddWork(T item)
        {
            _work.Enqueue(item);
        }

        public void Process()
        {
            T item;
            while (_work.TryDequeue(out item))
                _processor.Process(item);
        }
    }
}
