/*
 * Five task states; Future's Result getter waits unless the state is Completed.
 */
namespace Firefly.Threading
{
    public enum TaskState
    {
        None = 0,
        Started = 1,
        Executing = 2,
        Completed = 3,
        Cancelled = 4
    }
}
