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

                UInt64 hostOrder = (UInt64)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
                Int64 networkOrder = IPAddress.HostToNetworkOrder((Int64)hostOrder);

                // Takes bytes 7 down to 4 of the swapped 64-bit value, which hold the original
                // 32-bit value in reversed order.
                byte[] bytes = BitConverter.GetBytes(networkOrder);
                byte[] networkOrderBytes = new byte[4];
                {
                    networkOrderBytes[0] = bytes[7];
                    networkOrderBytes[1] = bytes[6];
                    networkOrderBytes[2] = bytes[5];
                    networkOrderBytes[3] = bytes[4];
                }

                return networkOrderBytes;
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
                return obj.GetAddressBytes();
            }

            return null;
        }
    }
}
