/*
 * Contract for handing single work items to a pipeline.
 */
namespace Firefly.Threading.Collections
{
    public interface IPipeline<T>
    {
        void AddWork(T item);
    }
}
