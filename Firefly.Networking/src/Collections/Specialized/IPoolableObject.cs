namespace Firefly.Collections.Specialized
{
    /// <summary>
    /// Marks a class whose instances an ObjectPool hands out and takes back for reuse.
    /// </summary>
    public interface IPoolableObject
    {
    }
}
