using Microsoft.Xna.Framework;

namespace Firefly
{
    /// <summary>
    /// Implemented when a subclass can be rendered. Share with <see cref="IFireflyUpdateable"/>
    /// </summary>
    public interface IFireflyDrawable
    {
        event FireflyEvent<IFireflyDrawable, FireFly.VisibleChangedEventArgs> VisibleChanged;
        event FireflyEvent<IFireflyDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;

        /// <summary>
        /// Raised after Draw finishes, passing the frame's timing.
        /// </summary>
        event FireflyEventWithTime<IFireflyDrawable> DrawComplete;

        bool Visible { get; set; }
        /// <summary>
        /// Sets the order in which drawables are rendered; changing it raises DrawOrderChanged.
        /// </summary>
        int DrawOrder { get; set; }

        void Draw(GameTime gameTime);
    }
}
