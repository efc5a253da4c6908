using System.Collections;
using System.Collections.Generic;

internal partial struct ValueRange
    : IReadOnlyCollection<CodePoint2>
{
    internal ValueRange(AssemblyReader bits, TypeHandle range)
    {
        m_Bits = bits;

        // The reported end index is inclusive, so Count adds one; an end one below the start gives
        // an empty range.
        bits.Provider.GetChunkIndexRange(range, out int chunkIndexStart, out int chunkIndexEnd);
        m_ChunkIndexStart = chunkIndexStart;
        m_ChunkIndexEnd = chunkIndexEnd;
    }

    /// <summary>
    /// Gets the number of elements in the range.
    /// </summary>
    public int Count
    {
        get
        {
            // Example: start 5 and end 7 give 3 elements (5, 6, 7).
            int count = m_ChunkIndexEnd - m_ChunkIndexStart + 1;
            return count;
        }
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    public ValueRangeEnumerator GetValueEnumerator()
    {
        ValueRangeEnumerator result = new ValueRangeEnumerator(m_Bits, m_ChunkIndexStart, m_ChunkIndexEnd);
        return result;
    }

    IEnumerator<CodePoint2> IEnumerable<CodePoint2>.GetEnumerator() => GetValueEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetValueEnumerator();

    public partial struct ValueRangeEnumerator : IEnumerator<CodePoint2>
    {
        internal ValueRangeEnumerator(AssemblyReader bits, int chunkIndexStart, int chunkIndexEnd)
        {
            m_Bits = bits;
            // Starts one before the first index so that the first MoveNext lands on the start.
            m_ChunkIndex = chunkIndexStart - 1;
            m_ChunkIndexEnd = chunkIndexEnd;
        }

        /// <summary>
        /// Gets the element in the collection at the current position of the enumerator.
        /// </summary>
        public CodePoint2 Current
        {
            get
            {
                // The mask keeps only the low 24 bits, so the past-the-end marker 0x1000000 reads
                // back as index 0.
                return CodePoint2.FromChunkIndex(m_ChunkIndex & 0xFFFFFF);
            }
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns><c>true</c> if the enumerator was successfully advanced to the next element; <c>false</c> if the enumerator has passed the end of the collection.</returns>
        public bool MoveNext()
        {
            // Once the inclusive end is reached, every later call also returns false.
            if (m_ChunkIndex >= m_ChunkIndexEnd)
            {
                // Past-the-end marker; it sits just above the 24-bit index range.
                m_ChunkIndex = 0x1000000;
                return false;
            }

            m_ChunkIndex++;
            return true;
        }
    }
}
