/*
 * Carries the bytes of one received datagram to DataReceived handlers. The array is held by
 * reference, not copied.
 */
using System;

namespace Firefly.Networking
{
    public class ReceivedByteBufferEventArgs : EventArgs
    {
        private byte[] _buffer;
        public byte[] Buffer
        {
            get { return this._buffer; }
            set { this._buffer = value; }
        }

        public ReceivedByteBufferEventArgs(byte[] buffer)
        {
            _buffer = buffer;
        }
    }
}
