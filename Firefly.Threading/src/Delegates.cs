/*
 * Delegate types for actions and functions; Function returns its first type parameter.
 */
namespace Firefly.Threading
{
    public delegate void Action();
    public delegate void Action<T1, T2>(T1 p1, T2 p2);
    public delegate T Function<T>();
    public delegate T Function<T, P>(P argument);
}
