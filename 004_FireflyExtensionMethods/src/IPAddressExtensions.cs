using System;
using System.Net;

namespace Firefly.ExtensionMethods
{
    public static class IPAddressExtensions
    {
        /// <summary>
        /// Converts an IPAddress into an array of bytes in the NETWORK ORDER format.
        /// </summary>
        public static byte[] ToNetworkOrderByteArray(this IPAddress obj)
        {
            // Returns null for null and for IPAddress.None. Indexes b[0..3], so it assumes a
            // four-byte IPv4 address.
            if (obj != IPAddress.None && obj != null)
            {
                byte[] b = obj.GetAddressBytes();

                UInt64 ul = (UInt64)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
                UInt64 ip = (UInt64)IPAddress.HostToNetworkOrder((Int64)ul);

                // Takes bytes 7 down to 4 of the swapped 64-bit value, which hold the original
                // 32-bit value in reversed order.
                byte[] bytes = BitConverter.GetBytes(ip);
                byte[] b64 = new byte[4];
                {
                    b64[0] = bytes[7];
                    b64[1] = bytes[6];
                    b64[2] = bytes[5];
                    b64[3] = bytes[4];
                }

                return b64;
            }

            return null;
        }
        /// <summary>
        /// Converts an IPAddress into an array of bytes in the HOST ORDER format.
        /// </summary>
        public static byte[] ToHostOrderByteArray(this IPAddress obj)
        {
            // Returns GetAddressBytes as is: four bytes for IPv4, sixteen for IPv6. Returns null
            // for null and for IPAddress.None.
            if (obj != IPAddress.None && obj != null)
            {
                byte[] b = obj.GetAddressBytes();

                return b;
            }

            return null;
        }
    }
}
