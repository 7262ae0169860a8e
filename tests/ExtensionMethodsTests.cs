// 007_FireFly has a class named Firefly.ExtensionMethods, so the library's namespace comes through an alias.
extern alias extensions;
using System.Net;
using extensions::Firefly.ExtensionMethods;
using Microsoft.Xna.Framework;
using Xunit;

namespace Firefly.Tests
{
    public class ExtensionMethodsTests
    {
        [Fact]
        public void ConvertEndianReversesBytes()
        {
            // Each integer width reverses its byte order, so 01 02 03 04 becomes 04 03 02 01.
            Assert.Equal(0x04030201, 0x01020304.ConvertEndian());
            Assert.Equal(0x04030201u, 0x01020304u.ConvertEndian());
            Assert.Equal(unchecked((short)0xFF00), ((short)0x00FF).ConvertEndian());
            Assert.Equal(0x0807060504030201L, 0x0102030405060708L.ConvertEndian());
            // For a double only the round trip is checked: two reversals give back 1.5.
            Assert.Equal(1.5, 1.5.ConvertEndian().ConvertEndian());
            // Each 16-bit pair has its two bytes swapped.
            Assert.Equal(new byte[] { 2, 1, 4, 3 }, new byte[] { 1, 2, 3, 4 }.TransposeBytesInWords());
        }

        [Fact]
        public void IpAddressRoundTripsThroughBytes()
        {
            IPAddress address = IPAddress.Parse("192.168.1.20");
            byte[] network = address.ToNetworkOrderByteArray();
            // The network-order array comes out in the reverse of dotted order: 20, 1, 168, 192.
            Assert.Equal(new byte[] { 20, 1, 168, 192 }, network);
            Assert.Equal(address, network.NetworkOrderToIpAddress());
            Assert.Equal(address, address.ToHostOrderByteArray().HostOrderToIpAddress());
            // IPAddress.None gives null instead of bytes.
            Assert.Null(IPAddress.None.ToNetworkOrderByteArray());
        }

        [Fact]
        public void TextBecomesBytes()
        {
            Assert.Equal(new byte[] { 0x0A, 0xFF }, "0aFF".ToHexByteArray());
            // An odd-length string and non-hex characters both give null.
            Assert.Null("0aF".ToHexByteArray());
            Assert.Null("zz".ToHexByteArray());
            // Each char becomes two bytes, high byte first, padded with zeros to the 6 bytes asked
            // for.
            Assert.Equal(new byte[] { 0, (byte)'H', 0, (byte)'i', 0, 0 }, "Hi".SerializeBigEndian(6));
            Assert.Equal("Hi", "Hi".SerializeBigEndian().BigEndianByteBlockToLittleEndianString());
            Assert.Equal(new byte[] { 65, 66 }, new[] { 'A', 'B' }.ToByteArray());
        }

        [Fact]
        public void VectorAndMatrixHelpers()
        {
            Assert.Equal(new Vector3(1, 2, 0), new Vector2(1, 2).ToVector3());
            Assert.Equal(new Vector3(1, 2, 3), new Vector4(1, 2, 3, 4).ToVector3());
            Assert.Equal(new Vector3(1.5f, -2, 3), Vector3.Zero.Parse("1.5,-2,3"));
            // Three comma-separated floats are read; a string with only two parts gives
            // Vector3.Zero.
            Assert.Equal(Vector3.Zero, Vector3.Zero.Parse("1,2"));
            Assert.Equal(new Vector3(-1, 2, -3), new Vector3(1, -2, 3).Inverse());
            // The direction is the normalized vector from the receiver to the argument, so 0,0,3
            // becomes 0,0,1; two equal points have zero length and give NaN.
            Assert.Equal(new Vector3(0, 0, 1), new Vector3(0, 0, 2).GetDirection(new Vector3(0, 0, 5)));
            Assert.True(float.IsNaN(Vector3.Zero.GetDirection(Vector3.Zero).X));

            // A yaw of half pi turns Forward (-Z) to -X; the quaternion of that turn is (0, sin 45, 0).
            Matrix yaw = new Vector3(MathHelper.PiOver2, 0, 0).ToRotation();
            Assert.Equal(-1f, yaw.Forward.X, 5);
            Assert.Equal(0.7071068f, yaw.ToVector3().Y, 5);
        }
    }
}
