/*
 * Two processing contracts: one consumes an item, the other returns an output.
 */
namespace Firefly.Threading.Collections
{
    public interface IPipelineProcessor<T>
    {
        void Process(T item);
    }

    public interface IPipelineProcessor<T, TOutput>
    {
        TOutput Process(T item);
    }
}
