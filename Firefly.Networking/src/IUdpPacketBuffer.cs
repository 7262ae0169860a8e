/*
 * Contract for a poolable, disposable UDP packet holder: a byte buffer, its length and remote
 * endpoint, plus copying and cloning.
 */
using System;
using System.Net;
using Firefly.Collections.Specialized;

namespace Firefly.Networking
{
    public interface IUdpPacketBuffer : IPoolableObject, IDisposable
    {
        byte[] Buffer { get; set; }
        int Length{get;}
        IPEndPoint IpEndPoint { get; set; }

        void CopyFrom(UdpPacketBuffer buffer);
        UdpPacketBuffer Clone();
    }
}
