using System.Collections.Generic;

#region Collection
/// <summary>
/// Represents a sequence of item tickets.
/// </summary>
readonly partial struct UtRange : IReadOnlyList<Token2>
{
    internal UtRange(int start, ushort count)
    {
        this.start = start;
        this.count = count;
    }

    readonly int start;
    /// <summary>
    /// Stored as ushort, so a range never holds more than 65535 tokens.
    /// </summary>
    readonly ushort count;

    public int Count => count;

    public Token2 this[int index]
    {
        get
        {
            // Valid indexes are 0 through count - 1; for a start of 10 and count of 3, index 2
            // gives token 12.
            if (index is < 0 || index >= count)
                ThrowHelper.ThrowArgumentOutOfRange();

            return Token2.FromValue(start + index);
        }
    }

    public partial struct UtRangeEnumerator : IEnumerator<Token2>
    {
        internal UtRangeEnumerator(int start, int last)
        {
            // Starts one before the first token so that the first MoveNext lands on start itself;
            // with start 10 and last 12 it yields 10, 11, 12.
            current = start - 1;
            this.last = last;
        }

        int current;
        int last;

        /// <summary>
        /// Masking keeps only the low 24 bits, so the 0x1000000 marker set after the end maps to
        /// token zero.
        /// </summary>
        public readonly Token2 Current => Token2.FromValue((int)(current & 0xFFFFFFL));

        /// <summary>
        /// Advances an enumerator to the next element in the sequence,
        /// returning true if the enumerator was successfully advanced to the next element,
        /// or false if the enumerator has passed the end of the sequence.
        /// </summary>
        public bool MoveNext()
        {
            if (current >= last)
            {
                current = 0x1000000;
                return false;
            }

            ++current;
            return true;
        }
    }
}
#endregion
