/*
 * Serializes values into one growing byte array: each typed Append converts its value to bytes and
 * passes them to Append(byte[]), which raises Capacity by their length and copies them onto the
 * end. The Capacity setter reallocates Buffer to exactly the requested size, so after appends the
 * array length equals the bytes written. Strings and char arrays are prefixed with an int length.
 */
using Firefly.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Text;

namespace Firefly.Networking.Serialization
{
    public class ByteArrayBuilder
    {
        private int _capacity;
        private byte[] buffer;

        public int Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                // Shrinking below the bytes held would drop data, so it throws; growing copies the
                // old contents into a fresh array of exactly value bytes.
                if (value < Length)
                    throw new ArgumentOutOfRangeException("Capacity", _capacity, "The value specified for a set operation is less than the current length of this instance.");

                else if (value == 0 && Length == 0)// clear
                    Buffer = null;

                else if (value < MaxCapacity)
                {
                    if (Length > 0)
                    {
                        byte[] resized = new byte[value];

                        Array.Copy(Buffer, resized, Buffer.Length);
                        Buffer = resized;
                    }

                    else
                        Buffer = new byte[value];
                }

                else
                    throw new ArgumentOutOfRangeException("Capacity", _capacity, "The value specified for the set operation is greater than the maximum capacity.");


                _capacity = value;
            }
        }
        protected byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }
        public int MaxCapacity
        {
            get { return int.MaxValue; }
        }
        public int Length
        {
            get
            {
                if (Buffer != null)
                    return buffer.Length;

                else
                    return 0;
            }
        }

        public ByteArrayBuilder()
        {
        }
        /// <summary>
        /// Buffer is nulled first because setting Capacity to 0 while data is held fails the value
        /// &lt; Length check; with Length 0 the setter takes the clear branch.
        /// </summary>
        public virtual void Clear()
        {
            Buffer = null;
            Capacity = 0;
        }

        public virtual void Append(byte[] value)
        {
            // Nothing to add; an empty builder keeps its null buffer, which Capacity 0 leaves.
            if (value.Length == 0)
                return;

            // Growing by exactly value.Length makes the old length the write offset: 4 bytes held
            // plus 2 appended gives a 6-byte buffer and offset 6 - 2 = 4.
            Capacity += value.Length;

            int offset = Buffer.Length - value.Length;

            Array.Copy(value, 0, Buffer, offset, value.Length);
        }
        /// <summary>
        /// A bool gives one byte, and char or short two; BitConverter writes in the machine's byte
        /// order.
        /// </summary>
        public virtual void Append(bool value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(char value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(char[] value)
        {
            byte[] bytes = value.ToByteArray();

            // The prefix is the char count, not the length of bytes.
            Append(value.Length);
            Append(bytes);
        }
        /// <summary>
        /// Written as an 8-byte double, not in the 16-byte decimal layout.
        /// </summary>
        public virtual void Append(decimal value)
        {
            Append(BitConverter.GetBytes((double)value));
        }
        public virtual void Append(short value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(int value)
        {
            Append(BitConverter.GetBytes(value));

        }
        public virtual void Append(long value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(String value)
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] bytes = encoding.GetBytes(value);

            // The prefix is the UTF-16 byte count: "ab" encodes to 4 bytes, so 4 is written, then
            // those 4 bytes.
            Append(bytes.Length);
            Append(bytes);
        }
        /// <summary>
        /// Writes a fixed block of blockLength bytes, zero-padded after the encoded text; CopyTo
        /// throws if the text encodes to more than blockLength bytes.
        /// </summary>
        public virtual void Append(string value, int blockLength)
        {
            byte[] block = new byte[blockLength];
            UnicodeEncoding encoding = new UnicodeEncoding();

            byte[] bytes = encoding.GetBytes(value);
            bytes.CopyTo(block, 0);

            Append(blockLength);
            Append(block);
        }
        public virtual void Append(ushort value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(uint value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(ulong value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(float value)
        {
            Append(BitConverter.GetBytes(value));
        }
        public virtual void Append(double value)
        {
            Append(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Returns the internal array itself, or null if nothing was appended, so writes into it
        /// change the builder's content until the next append replaces it.
        /// </summary>
        public virtual byte[] ToByteArray()
        {
            return Buffer;
        }
        public override string ToString()
        {
            // A builder with nothing appended gives empty text.
            return BitConverter.ToString(Buffer ?? new byte[0]);
        }
    }

}
