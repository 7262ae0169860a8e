using Microsoft.Xna.Framework;

namespace Firefly.Input
{
    /// <summary>
    /// Interface of which all our devices will understand when it comes to maintaining button state
    /// </summary>
    public interface IFireflyButtonState : IMappingState
    {
        bool Pressed { get; set; }
        float PressedMilliseconds { get; set; }
        bool Released { get; set; }
        float ReleasedMilliseconds { get; set; }   
        bool Clicked { get; set; }
        float ClickedMilliseconds { get; set; }

        /// <summary>
        /// Advances the pressed, released and clicked flags and their timers using this frame's raw
        /// pressed value.
        /// </summary>
        void Update(GameTime gameTime, bool pressed);
    }
}
