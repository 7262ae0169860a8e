namespace Firefly.Collections
{
    /// <summary>
    /// Goal of this interface is to assist specialized collections of <see cref="ISpatial2DNode"/>
    /// </summary>
    public interface ISpatial2DNodeCollection
    {
        /// <summary>
        /// Searches from startNode for the node that contains the point (x, z).
        /// </summary>
        INode NodeFromPoint(float x, float z, INode startNode);
    }
}
