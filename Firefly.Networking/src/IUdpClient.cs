/*
 * Contract for a disposable UDP client that starts, stops, reports its port and buffer counts, and
 * sends bytes to an endpoint.
 */
using System;

namespace Firefly.Networking
{
    public interface IUdpClient : IDisposable
    {

        int AvailableBufferCount { get; }
        int UsedBufferCount { get; }
        int Port { get; }
        bool Running { get; }

        void Start();
        void Stop();

        bool Send(byte[] data, System.Net.IPEndPoint remoteEndPoint);
    }

}
