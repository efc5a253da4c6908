#pragma warning disable IDE0044
#pragma warning disable IDE0048

using System.Collections.Generic;

#region Range
/// <summary>
/// Represents a sequence of <see cref="Handle"/>.
/// </summary>
readonly partial struct NyRange : IReadOnlyCollection<Handle>
{
    internal NyRange(int count)
    {
        this.count = count;
    }

    readonly int count;

    public int Count => count;

    public partial struct NyRangeEnumerator : IEnumerator<Handle>
    {
        internal NyRangeEnumerator(int end)
        {
            this.end = end;
            current = 0;
        }

        int end;
        int current;

        /// <summary>
        /// Only the low 24 bits become the handle, so the 0x1000000 end marker reads back as handle
        /// zero after enumeration finishes.
        /// </summary>
        public readonly Handle Current => Handle.FromValue((int)(current & 0xFFFFFFL));

        /// <summary>
        /// Advances an enumerator to the next element in the sequence, returning true if the enumerator was
        /// successfully advanced to the next element, or false if the enumerator has passed the end of the sequence.
        /// </summary>
        public bool MoveNext()
        {
            // Values run from 1 through end, so a count of zero yields nothing; moving past the
            // end parks current on an out-of-range marker.
            if (current >= end)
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
