namespace Firefly.Threading.Collections
{
    /// <summary>
    /// Capacity is always a power of two, 1 &lt;&lt; logSize; indices wrap modulo Size.
    /// </summary>
    internal class CircularArray<T>
    {
        private int _logSize;
        private T[] _segment;

        public CircularArray(int logSize)
        {
            _logSize = logSize;
            _segment = new T[1 << _logSize];
        }

        public long Size
        {
            get
            {
                // A logSize of 31 or more overflows this int shift.
                return 1 << _logSize;
            }
        }

        public T this[long i]
        {
            get
            {
                // Indices are logical positions; with Size 8, index 10 maps to slot 2.
                return _segment[i % Size];
            }
            set
            {
                _segment[i % Size] = value;
            }
        }

        /// <summary>
        /// Copies logical indices top up to bottom into an array twice the size, so each item keeps
        /// its logical index.
        /// </summary>
        public CircularArray<T> Grow(long bottom, long top)
        {
            CircularArray<T> grown = new CircularArray<T>(this._logSize + 1);

            for (long i = top; i < bottom; i++)
            {
                grown[i] = this[i];
            }

            return grown;
        }
    }
}
