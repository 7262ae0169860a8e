using System;
using System.Text;
using System.Net;

namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Byte arrays.
	/// </summary>
    public static class ByteArrayExtensions
    {
		/// <summary>
		/// Swaps each byte pair in place and returns the same array, so the caller's data changes.
		/// Odd lengths throw before anything is modified.
		/// </summary>
		public static byte[] TransposeBytesInWords(this byte[] obj)
		{
			if (obj.Length % 2 != 0)
			{
				throw new ArgumentException("Byte array must be even-sized");
			}

			int len = obj.Length;
			for (int i = 0; i < len; i += 2)
			{
				byte c = obj[i];
				obj[i] = obj[i + 1];
				obj[i + 1] = c; 
			}
			return obj;
		}

        /// <summary>
        /// Decodes UTF-16 big-endian bytes without a byte-order mark; the inverse of
        /// SerializeBigEndian.
        /// </summary>
        public static string BigEndianByteBlockToLittleEndianString(this byte[] obj)
        {
            UnicodeEncoding uni = new UnicodeEncoding(true, false);
            return uni.GetString(obj);
        }

        /// <summary>
        /// Converts a byte array, assumed TO BE in HOST format, into an IPAddress
        /// </summary>
        public static IPAddress HostOrderToIpAddress(this byte[] obj)
        {
            // The IPAddress constructor takes the bytes in the order given. A null array gives
            // IPAddress.None.
            if (obj != null)
                return new IPAddress(obj);

            return IPAddress.None;
        }

		// Converts a byte array, assumed TO BE in NETWORK format, into an IPAddress
        public static IPAddress NetworkOrderToIpAddress(this byte[] obj)
        {
            // Reads only the first four bytes, so a shorter array throws and any extra bytes are
            // ignored.
            if (obj != null)
            {
                byte[] bytes = new byte[8];
                {
                    // Places the address in the high half of a 64-bit buffer, so
                    // NetworkToHostOrder on the whole value moves it into the low 32 bits that the
                    // Int64 IPAddress constructor reads.
                    bytes[4] = obj[0];
                    bytes[5] = obj[1];
                    bytes[6] = obj[2];
                    bytes[7] = obj[3];
                }

                Int64 networkOrder = BitConverter.ToInt64(bytes, 0);

                return new IPAddress(IPAddress.NetworkToHostOrder(networkOrder));
            }

            return IPAddress.None;
        }
    }
}
