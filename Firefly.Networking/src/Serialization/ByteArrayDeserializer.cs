/*
 * Reads typed values one after another from a byte array, moving a shared read cursor forward by
 * each value's size, so calls must follow the order in which the values were written. Fixed-size
 * numbers go through BitConverter in the machine's byte order. Strings and char arrays expect an
 * Int32 byte-count prefix, which CheckLength validates before any bytes are copied. A reader that
 * finds the cursor at or past the end returns a default (0, false, null or an empty string)
 * without moving, while a length prefix that runs past the end throws. Setting Buffer rewinds the
 * cursor.
 */
using System;
using System.Text;

namespace Firefly.Networking.Serialization
{
    public class ByteArrayDeserializer
    {
        private byte[] _buffer;
        private int _readIndex;

        public byte[] Buffer
        {
            get { return this._buffer; }
            // Rewinding here lets one instance be reused for each new packet without a separate
            // ResetReadIndex call.
            set { this._buffer = value; ReadIndex = 0; }
        }

        public int ReadIndex
        {
            get { return this._readIndex; }
            set { this._readIndex = value; }
        }

        public ByteArrayDeserializer()
        {
            this._buffer = new byte[0];
        }
        
        /// <summary>
        /// The blob is held by reference, and reading starts at index 0 because the cursor field
        /// defaults to zero.
        /// </summary>
        public ByteArrayDeserializer(byte[] blob)
        {
            this._buffer = blob;
        }

        public void ResetReadIndex()
        {
            this.ReadIndex = 0;
        }

        private void CheckLength(int length)
        {
            // Rejects negative lengths and any length longer than what is left after the cursor:
            // with 10 bytes and ReadIndex 6, a length of 5 throws because only 4 remain.
            if (length < 0 || length > _buffer.Length - ReadIndex)
                throw new ArgumentOutOfRangeException("length", length, "The length exceeds the data remaining in the buffer.");
        }

        #region bool

        public virtual void Deserialize(out bool value)
        {
            if (ReadIndex < _buffer.Length)
            {
                // Any nonzero byte reads as true, and exactly one byte is consumed.
                value = System.BitConverter.ToBoolean(_buffer, ReadIndex);
                ReadIndex += 1;
            }
            else
            {
                value = false;
            }
        }
        #endregion

        #region char
       public virtual void Deserialize(out char value)
        {
             if (ReadIndex < _buffer.Length)
             {
                 // A char is one two-byte UTF-16 code unit, which matches the two-byte advance
                 // below.
                 value = System.BitConverter.ToChar(_buffer, ReadIndex);
                 ReadIndex += 2;
             }
             else
             {
                 value = new char();
             }
        }
		#endregion
		
		#region char[]
       public virtual void Deserialize(out char[] value)
       {
            if (ReadIndex < _buffer.Length)
            {
				int valLength;
				// The prefix counts bytes, and each byte decodes as one ASCII char, with bytes
				// above 0x7F becoming '?'. A prefix of 3 followed by three bytes yields a
				// three-char array and moves the cursor 7 bytes.
				Deserialize(out valLength);
				CheckLength(valLength);
				
				byte[] byteArray = new byte[valLength];
				System.Array.Copy(_buffer, ReadIndex, byteArray, 0, valLength);
				ReadIndex += valLength;
				
				Encoding enc = Encoding.ASCII;
				value = enc.GetChars(byteArray);
            }
            else
            {
                value = null;
            }
        }
        #endregion
        #region Decimal
        public virtual void Deserialize(out decimal value)
        {
            if (ReadIndex < _buffer.Length)
            {
                // A decimal is stored as an 8-byte double and converted, so it only has double
                // precision. The cast throws OverflowException for NaN, infinities or magnitudes
                // beyond decimal's range.
                double valDbl = System.BitConverter.ToDouble(_buffer, ReadIndex);
                value = (decimal)valDbl;

                ReadIndex += 8;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

        #region Short
        public virtual void Deserialize(out Int16 value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToInt16(_buffer, ReadIndex);

                ReadIndex += 2;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

        #region Int

        public virtual void Deserialize(out Int32 value)
        {
            // Only the start position is checked, so a value that begins inside the buffer but
            // runs past its end makes BitConverter throw instead of returning the default.
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToInt32(_buffer, ReadIndex);

                ReadIndex += 4;
            }
            else
            {
                value = 0;
            }
        }

        #endregion

        #region Long

        public virtual void Deserialize(out Int64 value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToInt64(_buffer, ReadIndex);

                ReadIndex += 8;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

        #region string
        public virtual void Deserialize( out string value)
        {
            if (ReadIndex < _buffer.Length)
            {
                byte[] strBytes = null;
				
				int length = 0;
				// The prefix gives the byte count of UTF-16 little-endian text. For example, "Hi"
				// is stored as 4 followed by 48 00 69 00, and the cursor moves 8 bytes in all.
				Deserialize(out length);
				CheckLength(length);

                strBytes = new byte[length];
				System.Array.Copy(this._buffer, this.ReadIndex, strBytes, 0, length);
				
                value = new UnicodeEncoding().GetString(strBytes);

                this.ReadIndex += strBytes.Length;
            }
            else
            {
                value = string.Empty;
            }
        }
        #endregion

        #region UShort

        public virtual void Deserialize(out UInt16 value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToUInt16(_buffer, ReadIndex);

                ReadIndex += 2;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

        #region uint
        public virtual void Deserialize(out UInt32 value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToUInt32(_buffer, ReadIndex);

                ReadIndex += 4;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

        #region ULong
        public virtual void Deserialize(out UInt64 value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToUInt64(_buffer, ReadIndex);

                ReadIndex += 8;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

		#region byte[]
        public virtual void Deserialize(out byte[] value, int length)
        {
            // Here the caller supplies the length instead of a prefix. A length of 0 with the
            // cursor inside the buffer returns an empty array, but with the cursor at the end it
            // returns null.
            if (ReadIndex >= _buffer.Length)
            {
                value = null;
                return;
            }

            CheckLength(length);

            byte[] buffer = new byte[length];
            for (int i = 0; i < length; i++)
            {
                buffer[i] = _buffer[ReadIndex + i];
            }
			
			ReadIndex += length;
			
            value = buffer;
        }
		#endregion

		#region Float
        public virtual void Deserialize(out float value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToSingle(_buffer, ReadIndex);
                ReadIndex += 4;
            }
            else
            {
                value = 0;
            }
        }
		#endregion
			
		#region double
		public virtual void Deserialize(out double value)
        {
            if (ReadIndex < _buffer.Length)
            {
                value = System.BitConverter.ToDouble(_buffer, ReadIndex);
                ReadIndex += 8;
            }
            else
            {
                value = 0;
            }
        }
        #endregion

    }
}
