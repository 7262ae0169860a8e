/*
 * Declares two event delegate shapes: a sender with typed arguments, or a sender with GameTime.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Framework
{
    public delegate void GenericEvent<T, U>(T sender, U eventArgs);
    public delegate void TimeEvent<T>(T sender, GameTime gameTime);
}
