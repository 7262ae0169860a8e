/*
 * Holds a float value together with the one it replaced, so callers can ask whether the latest
 * assignment changed it.
 */
using System;
namespace Firefly.Input
{
    public class FireflyFloatState : IFireflyFloatState, IMappingState, IDisposable
    {
        private float _previousState, _value;

        #region Properties
        public float Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Every assignment shifts the old value into _previousState, so assigning the same
                // value twice makes StateChanged false; before any assignment both are 0.
                _previousState = _value;
                _value = value;
            }
        }

        public bool StateChanged
        {
            get
            {
                if (_previousState == Value)
                    return false;
                return true;
            }
        }
        #endregion


        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        ~FireflyFloatState()
        {
            Dispose(false);
        }
    }
}
