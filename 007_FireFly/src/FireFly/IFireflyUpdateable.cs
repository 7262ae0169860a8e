using Microsoft.Xna.Framework;

namespace Firefly
{
    /// <summary>
    /// Implemented when a subclass can be updated. Analog of <see cref="Microsoft.Xna.Framework.GameComponent"/>
    /// </summary>
    public interface IFireflyUpdateable
    {
        event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;
        event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        /// <summary>
        /// Raised after Update finishes, passing the frame's timing.
        /// </summary>
        event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;

        bool Enabled { get; set; }
        /// <summary>
        /// Sets the order in which updateables run; changing it raises UpdateOrderChanged.
        /// </summary>
        int UpdateOrder { get; set; }

        void Update(GameTime gameTime);
    }
}
