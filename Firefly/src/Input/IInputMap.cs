/*
 * Binds an action name to a map of a given kind.
 */
namespace Firefly.Input
{
    public interface IInputMap
    {
        MapType MapType { get; }
        string Action { get; set; }
    }
}
