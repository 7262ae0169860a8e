/*
 * Lets a node keep a settable reference to its parent node.
 */
namespace Firefly.Collections
{
    public interface INode
    {
        INode Parent { get; set; }
    }
}
