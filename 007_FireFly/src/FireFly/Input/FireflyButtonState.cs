#region Using Directives

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System;

#endregion

namespace Firefly.Input
{
    /// <summary>
    /// A mapped buttonstate, similar to a gamepad buttonstate.
    /// </summary>
    public class FireflyButtonState : IFireflyButtonState, IMappingState, IDisposable
    {
        #region Private Declarations

        /// <summary>
        /// Holds Pressed from before the latest Update, for StateChanged. Update must compute
        /// Clicked before overwriting Released: Clicked is true only on the update where a button
        /// that was released becomes pressed, and since Released starts false, a button already
        /// down on the first update never clicks. After Update, Released is always the opposite of
        /// Pressed. PressedMilliseconds and ReleasedMilliseconds add the frame time while their
        /// state holds and drop to 0 otherwise; ClickedMilliseconds resets to 0 on a click and
        /// otherwise counts the time since it. Example: held for three 16 ms updates,
        /// PressedMilliseconds reads 48.
        /// </summary>
        private bool _previousState;

        #endregion

        #region IFireflyButtonState implementation


        /// <summary>
        /// This state is "true" while the button is pressed indefinitely.
        /// </summary>
        /// <remarks>If the button is held down indefinately, this flag will always equal "true".</remarks>
        public bool Pressed { get; set; }
        /// <summary>
        /// This value is updated when the Pressed state is evaluated as true. It
        /// is basically a timer.
        /// </summary>
        /// <remarks>Applications can use this value to determine if a button held down,
        /// or if the press was sporadic. You can use this property to create key repeat 
        /// on a gamepad, similar to a standard keyboard.</remarks>
        public float PressedMilliseconds { get; set; }
        /// <summary>
        /// This state is a "toggle". The state is true immediately after the button was released.
        /// </summary>
        /// <remarks>The state will change to false on the subsequent update. Note also that Clicked implies 
        /// that the button is released "pressed false". Note you can set the Clicked property to true, but this
        /// is not an appropriate state. An object that implements IFireflyButtonState, should never only have 
        /// Released and Clicked = true. Either Released or Clicked should be true, but never both.</remarks>
        public bool Released { get; set; }
        /// <summary>
        /// This value is updated when the Released state is evaluated as true. It
        /// is basically a timer.
        /// </summary>
        /// <remarks>Applications can use this value to determine if a button held down,
        /// or if the press was sporadic. You can use this property to create key repeat 
        /// on a gamepad, similar to a standard keyboard</remarks>
        public float ReleasedMilliseconds { get; set; }
        /// <summary>
        /// This state is a "toggle". The state is true momentarily after the button was released.
        /// </summary>
        /// <remarks>Althought the application might examine the ReleasedMilliseconds, clicked indicates when the 
        /// button was released, and maintains the state of the button for a single update cycle able duration of 
        /// approximately 10ms.</remarks>
        public bool Clicked { get; set; }
        /// <summary>
        /// This value is updated when the Clicked state is evaluated as true. It
        /// is basically a timer.
        /// </summary>
        /// <remarks>Applications can use this value to determine if a button has been
        /// clicked, or is simply reading this state is part of normal message processing.
        /// Set Clicked = false, to reset this flag. This property cannot be reset by 
        /// settings its value to "0".</remarks>
        public float ClickedMilliseconds { get; set; }
        /// <summary>
        /// Update the identity of the state of the button.
        /// </summary>
        /// <param name="gameTime">The amount of time that has elapsed since the last update.</param>
        /// <param name="pressed">A value that evaluates to the true state of the button.</param>
        public void Update(GameTime gameTime, bool pressed)
        {
            // Save the previous pressed state.
            _previousState = this.Pressed;
            
            // Update the state.
            this.Pressed = (Math.Abs(pressed ? 1 : 0) > float.Epsilon) ? true : false;
            // Update the clicked state.
            this.Clicked = (this.Released && this.Pressed) ? true : false;
            // Update the released state.
            this.Released = !this.Pressed;

            // Update any cached elapsed times.

            // Update the timer for pressed and released states.
            this.PressedMilliseconds = (this.Pressed) ? (this.PressedMilliseconds + (float)gameTime.ElapsedGameTime.TotalMilliseconds) : 0;
            // Clear the timer for the clicked state.
            this.ClickedMilliseconds = (this.Clicked) ? 0 : (this.ClickedMilliseconds + (float)gameTime.ElapsedGameTime.TotalMilliseconds);
            // Update the timer for pressed and released states.
            this.ReleasedMilliseconds = (this.Released) ? (this.ReleasedMilliseconds + (float)gameTime.ElapsedGameTime.TotalMilliseconds) : 0;


        }


        /// <summary>
        /// Gets a value indicating whether Pressed or Released changed in the last update.
        /// </summary>
        /// <value><c>true</c> if [state changed]; otherwise, <c>false</c>.</value>
        /// <remarks>This can be used to test if a button in <em>this update</em> (and not
        /// another time) has changed from pressed to released, or vice versa.</remarks>
        public bool StateChanged { get { return _previousState == this.Pressed ? false : true; } }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed { get; protected set; }
        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            // Nothing is released; only the flag is set.
            IsDisposed = true;
        }

        ~FireflyButtonState()
        {
            Dispose(false);
        }
        #endregion
    }
}
