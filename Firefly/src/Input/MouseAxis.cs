/*
 * Declares the delegate type for handlers that receive a MouseAxisMap.
 */
namespace Firefly.Input
{
    public delegate void MouseAxisEventHandler(MouseAxisMap map);
}
