// Stand-in for XNA 3.1: Microsoft.Xna.Framework.GameTime.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime, TimeSpan elapsedRealTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
            ElapsedRealTime = elapsedRealTime;
        }

        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
    }
}
