/*
 * Event data that carries one received UdpPacketBuffer; Buffer has a setter, so a handler can
 * replace the packet the event holds.
 */
using System;

namespace Firefly.Networking
{
    public class ReceivedUdpBufferEventArgs : EventArgs
    {
        private UdpPacketBuffer _buffer;
        public UdpPacketBuffer Buffer
        {
            get { return _buffer; }
            set { _buffer = value; }
        }

        public ReceivedUdpBufferEventArgs(UdpPacketBuffer buffer)
        {
            _buffer = buffer;
        }
    }
}
