/*
 * Three lazy-initialization modes, numbered zero to two, for choosing creation behaviour.
 */
namespace Firefly.Threading.Synchronisation
{
    public enum LazyInitOptions
    {
        AllowMultipleCreation = 0,
        DisallowMultipleCreation = 1,
        ThreadLocal = 2
    }
}
