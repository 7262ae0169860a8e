/*
 * Binds a UDP socket on every IPv4 address at the given port and runs two background threads. One
 * thread polls the socket and copies each datagram into a fresh array on a shared queue. The other
 * waits on that queue and raises DataReceived for each array in arrival order. The queue object
 * serves as both the lock and the monitor linking the two threads, and the volatile running flag
 * is the stop signal both loops read. Pooled UdpPacketBuffer objects act as scratch space for
 * receives and sends, and Start must run before Send because the socket is created only there.
 */
using System;
using System.Threading;
using Firefly.Collections.Specialized;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;

namespace Firefly.Networking
{
    public class UdpClient : IUdpClient, IDisposable
    {
        public event System.EventHandler<ReceivedByteBufferEventArgs> DataReceived;

        private int _port;
        /// <summary>
        /// Volatile so that both loops see the write made by Stop without taking a lock.
        /// </summary>
        private volatile bool _running;

        private Thread _receiveMessagesThread;
        private Thread _messageDispatchThread;

        private System.Net.Sockets.Socket _socket;
        /// <summary>
        /// Filled by the receive thread and drained by the dispatch thread, and only touched while
        /// holding its own lock.
        /// </summary>
        private Queue<byte[]> _messageQueue = new Queue<byte[]>();
        private ObjectPool _bufferPool;

        public int Port
        {
            get { return this._port; }
            protected set { this._port = value; }
        }

        public bool Running
        {
            get { return _running; }
        }

        public UdpClient(ushort port, uint bufferSize)
        {
            Port = port;
            _bufferPool = new ObjectPool();
            // The bufferSize argument is passed straight to the pool's seeding for
            // UdpPacketBuffer. The ushort port always fits the valid range 0 to 65535.
            _bufferPool.SeedBuffer<UdpPacketBuffer>((int)bufferSize);
        }

        #region Buffer Management

        UdpPacketBuffer AllocatePacketBuffer()
        {
            return _bufferPool.Aquire<UdpPacketBuffer>();
        }

        void ReleasePacketBuffer(UdpPacketBuffer buffer)
        {
            if (buffer != null)
            {
                // Clearing before release gives the next user a fresh 4096-byte array and an Any:0
                // endpoint. It also undoes Send's replacement of the array with the caller's data.
                buffer.Clear();
                _bufferPool.Release<UdpPacketBuffer>(buffer);
            }
        }

        public int AvailableBufferCount
        {
            get { return _bufferPool.GetAvailableCount<UdpPacketBuffer>(); }
        }

        public int UsedBufferCount
        {
            get { return _bufferPool.GetUsedCount<UdpPacketBuffer>(); }
        }

        #endregion

        void ReceiveMessages(object context)
        {
            while (_running)
            {
                UdpPacketBuffer packetBuffer = null;

                try
                {
                    packetBuffer = AllocatePacketBuffer();

                    // Polling Available with 1 ms sleeps, instead of blocking in ReceiveFrom, lets
                    // the loop notice the running flag drop within about a millisecond, so Stop's
                    // Join returns promptly.
                    while (_running && _socket.Available == 0)
                    {
                        Thread.Sleep(1);
                    }

                    if (!_running)
                        return;

                    // Reads at most BufferSize bytes, and ReceiveFrom writes the sender's address
                    // into the pooled endpoint field.
                    int byteCount = _socket.ReceiveFrom(packetBuffer.Buffer, 0, UdpPacketBuffer.BufferSize, SocketFlags.None, ref packetBuffer.EndPoint);

                    if (byteCount > 0)
                    {
                        // The datagram is copied out so the pooled buffer can be released at once.
                        // The queued array then belongs to the dispatcher and its handlers.
                        byte[] buffer = new byte[byteCount];
                        System.Array.Copy(packetBuffer.Buffer, buffer, buffer.Length);

                        lock (_messageQueue)
                        {
                            _messageQueue.Enqueue(buffer);
                            // Wakes the dispatch thread if it is waiting for the queue to fill.
                            Monitor.PulseAll(_messageQueue);
                        }
                    }
                }
                catch (SocketException)
                { }
                finally
                {
                    // Socket errors are swallowed and the loop tries again. This block returns the
                    // scratch buffer whether the receive succeeded, failed or the loop is exiting.
                    if (packetBuffer != null)
                        ReleasePacketBuffer(packetBuffer);
                }
            }
        }

        void DispatchMessages(object context)
        { 
            while (_running)
            { 
                byte[] buffer = null;

                lock (_messageQueue)
                {
                    // Looping around Wait sends the thread back to waiting if it wakes to an empty
                    // queue while still running. Once the flag is cleared, it falls through
                    // instead.
                    while (_messageQueue.Count == 0 && _running)
                        Monitor.Wait(_messageQueue);

                    if (_messageQueue.Count > 0)
                        buffer = _messageQueue.Dequeue();
                }

                // The handler runs outside the lock, so a slow subscriber delays later messages
                // but never stops the receive thread from queuing. Copying the delegate first
                // keeps a concurrent unsubscribe from making it null between the check and the
                // call.
                if (buffer != null)
                {
                    EventHandler<ReceivedByteBufferEventArgs> handler = DataReceived;
                    if (handler != null)
                    {
                        handler(this, new ReceivedByteBufferEventArgs(buffer));
                    }
                }
            }
        }

        public bool Send(byte[] data, IPEndPoint remoteEndPoint)
        {
            bool result = false;

            if (data == null)
                throw new ArgumentNullException("data", "The byte array containing data to send over the socket cannot be null.");

            if (remoteEndPoint == null)
                throw new ArgumentNullException("remoteEndPoint", "The remote endpoint to send data to cannot be null.");

            UdpPacketBuffer buffer = null;

            try
            {
                buffer = AllocatePacketBuffer();
                // The caller's array replaces the pooled one, so the send size equals data.Length.
                buffer.Buffer = data;
                buffer.EndPoint = remoteEndPoint;

                int byteCount = _socket.SendTo(buffer.Buffer, 0, buffer.Length, SocketFlags.None, buffer.EndPoint);
                // True only when bytes were sent, so an empty array gives false. Socket errors
                // also give false rather than an exception.
                result = byteCount > 0;
            }
            catch (SocketException)
            { }
            finally
            {
                if (buffer != null)
                    ReleasePacketBuffer(buffer);
            }

            return result;
        }

        public void Start()
        {

            if (!Running)
            {
                // If the socket has not been created
                if (_socket == null)
                {
                    // Created only once. Because Stop does not close the socket, a Start after
                    // Stop reuses the same bound socket.
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, this.Port);
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    _socket.Bind(endPoint);

                    // Socket receive timeout set to 500 milliseconds
                    _socket.ReceiveTimeout = 500;
                }

                // We are now running so set the running flag to true
                _running = true;

                // If a receive messages thread has not been created
                if ((_receiveMessagesThread == null) || !_receiveMessagesThread.IsAlive)
                {
                    // A new thread is created only when none exists or the previous one has ended,
                    // so a Start after Stop gets fresh loops.
                    _receiveMessagesThread = new Thread(new ParameterizedThreadStart(ReceiveMessages));
                    _receiveMessagesThread.IsBackground = true;
                    _receiveMessagesThread.Start();
                }

                // If a message dispatch thread has not been created
                if ((_messageDispatchThread == null) || !_messageDispatchThread.IsAlive)
                {
                    _messageDispatchThread = new Thread(new ParameterizedThreadStart(DispatchMessages));
                    _messageDispatchThread.IsBackground = true;
                    _messageDispatchThread.Start();
                }
            }
        }

        public void Stop()
        {
            // Order matters here. The receive thread is joined first so nothing more is queued,
            // and then the pulse wakes a dispatcher blocked in Wait. The dispatcher raises at most
            // one more queued message before exiting, and any others stay in the queue.
            if (Running)
            {
                // We are no longer running so set the running flag to false
                _running = false;

                // Wait for the receive messages thread to die
                _receiveMessagesThread.Join();

                // Pulse the message queue to release any threads waiting on the message queue
                lock (_messageQueue)
                {
                    Monitor.Pulse(_messageQueue);
                }

                // Wait for the message dispatch thread to die
                _messageDispatchThread.Join();

                // Disconnect the socket. Mono reports a UDP socket as Connected after a send, and
                // Disconnect would unbind it, so only a stream socket is disconnected.
                if (_socket != null)
                {
                    if (_socket.Connected && _socket.SocketType == SocketType.Stream)
                    {
                        _socket.Disconnect(true);
                    }
                }

                // Reset the buffer pool
                _bufferPool.Reset();
            }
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

        /// <summary>
        /// Managed cleanup (stopping the threads, disposing the pool and closing the socket) runs
        /// only from Dispose. The finalizer path only marks the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of managed resources.
                Stop();
                _bufferPool.Dispose();
                if (_socket != null)
                    _socket.Close();
            }

            this.Disposed = true;
        }

        ~UdpClient()
        {
            Dispose(false);
        }

        #endregion
    }
}
