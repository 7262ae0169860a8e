/*
 * Holds one datagram's bytes and endpoint as a poolable scratch object. A new or cleared instance
 * has a 4096-byte array and an IPv4 Any:0 endpoint. Length reports the size of the current array,
 * which changes whenever Buffer is replaced. IpEndPoint is a typed view of the same EndPoint
 * field.
 */
using System;
using Firefly.Collections.Specialized;
using System.Net;

namespace Firefly.Networking
{
    public class UdpPacketBuffer : IUdpPacketBuffer, IPoolableObject, IDisposable
    {
        public static readonly int BufferSize = 4096;
        public EndPoint EndPoint;

        private byte[] _buffer;

        public byte[] Buffer
        {
            get { return this._buffer; }
            set { this._buffer = value; }
        }

        public int Length
        {
            get { return this.Buffer.Length; }
        }

        public IPEndPoint IpEndPoint
        {
            // The cast throws InvalidCastException if EndPoint holds an endpoint that is not an
            // IPEndPoint.
            get { return (IPEndPoint)EndPoint; }
            set { EndPoint = value; }
        }

        public UdpPacketBuffer()
        {
            this.Buffer = new byte[UdpPacketBuffer.BufferSize];
            this.EndPoint = new IPEndPoint(IPAddress.Any, 0);
        }

        public UdpPacketBuffer(UdpPacketBuffer buffer)
        {
            // Buffer is always null at this point in a constructor, so the copy gets an array the
            // same size as the source's.
            if (Buffer == null)
                Buffer = new byte[buffer.Length];

            System.Array.Copy(buffer.Buffer, Buffer, buffer.Buffer.Length);
            // The endpoint reference is shared with the source rather than duplicated.
            this.EndPoint = buffer.EndPoint;
        }

        public void CopyFrom(UdpPacketBuffer buffer)
        {
            Buffer = new byte[buffer.Buffer.Length];
            System.Array.Copy(buffer.Buffer, this.Buffer, buffer.Buffer.Length);
            IpEndPoint = buffer.IpEndPoint;
        }

        public UdpPacketBuffer Clone()
        {
            return new UdpPacketBuffer(this);
        }

        public void Clear()
        {
            this.Buffer = new byte[UdpPacketBuffer.BufferSize];
            this.EndPoint = new IPEndPoint(IPAddress.Any, 0);
        }

        #region Implementation of IDisposable

        private bool _disposed;

        public bool Disposed
        {
            get { return this._disposed; }
            protected set { this._disposed = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the array reference is the only managed cleanup, so Length and Clone
                // need a new array assigned before further use.
                this.Buffer = null;
            }

            this.Disposed = true;
        }

        ~UdpPacketBuffer()
        {
            Dispose(false);
        }

        #endregion
    }
}
