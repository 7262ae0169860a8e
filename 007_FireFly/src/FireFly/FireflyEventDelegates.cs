/*
 * Event signatures that pass the sender plus either GameTime or typed arguments.
 */
using Microsoft.Xna.Framework;

namespace Firefly
{
    public delegate void FireflyEventWithTime<T>(T sender, GameTime gameTime);

public delegate void FireflyEvent<T, U>(T sender, U eventArgs);
}
