/*
 * Base for input mappings that hold a binding string and a mapping state, and dispose that state
 * through the standard dispose pattern.
 */
using System;

namespace Firefly.Input
{
    public abstract class InputMap : IInputMap
    {
        public IMappingState State { get; set; }

        public String Binding { get; set; }

        public HIDType DeviceType { get; protected set; }

        public MapType MappingType { get; protected set; }

        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // State must be set before an explicit Dispose; the finalizer path skips it.
                State.Dispose();
            }

            IsDisposed = true;
        }

        ~InputMap()
        {
            Dispose(false);
        }
    }
}
