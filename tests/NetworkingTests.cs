/*
 * Tests the Firefly.Networking UDP client and the byte-array serializer. FreePort gets an unused
 * loopback port by binding a throwaway socket to port 0. The client test sends datagrams to its
 * own port and waits on a monitor until the DataReceived handler has recorded them, then stops and
 * restarts the client between sends. The serializer test appends one value of each supported type
 * to a ByteArrayBuilder and reads them back with ByteArrayDeserializer in the same order. The
 * UdpClient alias picks the Firefly class over the one in System.Net.Sockets.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Firefly.Networking.Serialization;
using Xunit;
using UdpClient = Firefly.Networking.UdpClient;

namespace Firefly.Tests
{
    public class NetworkingTests
    {
        static ushort FreePort()
        {
            using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                // Port 0 lets the OS choose; the chosen port is read from LocalEndPoint before the
                // using block disposes the probe socket.
                return (ushort)((IPEndPoint)probe.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void DatagramsSentToItselfArriveAfterARestartAndBuffersGoBack()
        {
            ushort port = FreePort();
            List<byte[]> received = new List<byte[]>();
            // The 4 comes back at the end as AvailableBufferCount once no buffer is in use.
            using (UdpClient client = new UdpClient(port, 4))
            {
                // The handler adds under the list's lock and pulses, so the test thread waiting
                // below wakes on each datagram.
                client.DataReceived += (s, e) =>
                {
                    lock (received)
                    {
                        received.Add(e.Buffer);
                        Monitor.PulseAll(received);
                    }
                };
                client.Start();
                IPEndPoint self = new IPEndPoint(IPAddress.Loopback, port);
                // Send returns true here for each datagram sent to the client's own loopback
                // endpoint.
                Assert.True(client.Send(new byte[] { 1, 2, 3 }, self));
                Assert.True(client.Send(new byte[] { 4, 5 }, self));

                // Monitor.Wait releases the lock while it waits and returns false after 5000 ms
                // without a pulse, which fails the assert instead of hanging.
                lock (received)
                    while (received.Count < 2)
                        Assert.True(Monitor.Wait(received, 5000));
                client.Stop();

                // Started again, it receives on the same socket.
                client.Start();
                Assert.True(client.Send(new byte[] { 6 }, self));
                lock (received)
                    while (received.Count < 3)
                        Assert.True(Monitor.Wait(received, 5000));
                client.Stop();

                Assert.Equal(new byte[] { 1, 2, 3 }, received[0]);
                Assert.Equal(new byte[] { 4, 5 }, received[1]);
                Assert.Equal(new byte[] { 6 }, received[2]);
                // After Stop all four buffers are available and none is in use, so each of the
                // three datagrams gave its buffer back.
                Assert.Equal(4, client.AvailableBufferCount);
                Assert.Equal(0, client.UsedBufferCount);
            }
        }

        [Fact]
        public void ValuesComeBackInOrder()
        {
            ByteArrayBuilder builder = new ByteArrayBuilder();
            // An empty array on an empty builder adds nothing.
            builder.Append(new byte[0]);
            builder.Append(true);
            builder.Append('x');
            builder.Append(new[] { 'a', 'b' });
            builder.Append(2.5m);
            builder.Append((short)-3);
            builder.Append(-70000);
            builder.Append(1L << 40);
            // The é checks that a non-ASCII character survives the round trip.
            builder.Append("héllo");
            // A fixed-size string of 8; the assert below reads it back as ab followed by two NULs,
            // four chars for the 8.
            builder.Append("ab", 8);
            builder.Append((ushort)65000);
            builder.Append(4000000000u);
            builder.Append(ulong.MaxValue);
            builder.Append(1.25f);
            builder.Append(-0.5);
            builder.Append(new byte[] { 9, 8 });

            // The reads must follow the appends in order and type, since the reader takes each
            // value from the bytes right after the last one.
            ByteArrayDeserializer reader = new ByteArrayDeserializer(builder.ToByteArray());
            bool b; char c; char[] chars; decimal m; short s; int i; long l; string text, block;
            ushort us; uint ui; ulong ul; float f; double d; byte[] bytes;
            reader.Deserialize(out b); reader.Deserialize(out c); reader.Deserialize(out chars);
            reader.Deserialize(out m); reader.Deserialize(out s); reader.Deserialize(out i);
            reader.Deserialize(out l); reader.Deserialize(out text); reader.Deserialize(out block);
            reader.Deserialize(out us); reader.Deserialize(out ui); reader.Deserialize(out ul);
            // The byte-array read needs its length, here 2.
            reader.Deserialize(out f); reader.Deserialize(out d); reader.Deserialize(out bytes, 2);

            Assert.True(b);
            Assert.Equal('x', c);
            Assert.Equal(new[] { 'a', 'b' }, chars);
            Assert.Equal(2.5m, m);
            Assert.Equal(-3, s);
            Assert.Equal(-70000, i);
            Assert.Equal(1L << 40, l);
            Assert.Equal("héllo", text);
            Assert.Equal("ab\0\0", block);
            Assert.Equal(65000, us);
            Assert.Equal(4000000000u, ui);
            Assert.Equal(ulong.MaxValue, ul);
            Assert.Equal(1.25f, f);
            Assert.Equal(-0.5, d);
            Assert.Equal(new byte[] { 9, 8 }, bytes);

            // Past the end, reads give defaults.
            reader.Deserialize(out i);
            Assert.Equal(0, i);
        }
    }
}
