#region Using Directives
using System;
using Microsoft.Xna.Framework;

#endregion

namespace Firefly.Input
{
    /// <summary>
    /// Encapsulates a Vector2 as a mapped state.
    /// </summary>
    public class FireflyVector2State : IFireflyVector2State, IMappingState, IDisposable
    {
        #region Private Declarations

        /// <summary>
        /// Holds the vector replaced by the latest assignment to Value.
        /// </summary>
        private Vector2 _previousState;
        private Vector2 _value;

        #endregion

        #region IFireflyMapping implementation

        /// <summary>
        /// Gets a value indicating whether the value changed in the last assignment.
        /// </summary>
        /// <value><c>true</c> if [state changed]; otherwise, <c>false</c>.</value>
        public bool StateChanged
        {
            // Compares the last two assignments, so it stays true until Value is set again;
            // setting the same vector twice makes it false. Before any assignment both are zero
            // and it is false.
            get { return (_previousState != Value ? true : false); }
        }

        #endregion

        #region IFireflyVector2State implementation

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Vector2 Value { get { return _value; } set { _previousState = _value; _value = value; } }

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
            IsDisposed = true;
        }

        ~FireflyVector2State()
        {
            Dispose(false);
        }
        #endregion
    }
}
