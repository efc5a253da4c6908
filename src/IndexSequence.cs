/*
 * Presents a count as a read-only collection of TenBlockAddress values, which a struct enumerator
 * builds on demand, so only the count is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal readonly struct IndexSequence : IReadOnlyCollection<TenBlockAddress>
{
    internal IndexSequence(int capacity) =>
        m_Count = capacity;

    readonly int m_Count;

    public int Count => m_Count;

    /// <summary>
    /// Each call starts a fresh enumerator at index 0, and both interface GetEnumerator methods go
    /// through it.
    /// </summary>
    public IndexSequenceEnumerator CreateEnumerator() => new IndexSequenceEnumerator(m_Count);

    IEnumerator<TenBlockAddress> IEnumerable<TenBlockAddress>.GetEnumerator() => CreateEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => CreateEnumerator();

    public struct IndexSequenceEnumerator : IEnumerator<TenBlockAddress>
    {
        internal IndexSequenceEnumerator(int capacity)
        {
            m_Count = capacity;
            m_Index = 0;
        }

        readonly int m_Count;
        int m_Index;

        /// <summary>
        /// Keeps the low 24 bits of the index, so after the end, index 16777216 masks to 0.
        /// </summary>
        public readonly TenBlockAddress Current => TenBlockAddress.Create((int)(m_Index & 16777215L));

        object IEnumerator.Current => Current;

        /// <summary>
        /// The index is incremented before Current is read, so a count of 3 yields addresses 1, 2
        /// and 3, and a count of zero or less yields none.
        /// </summary>
        public bool MoveNext()
        {
            if (m_Index >= m_Count)
            {
                // Parks the index past the end so further calls keep returning false.
                m_Index = 16777216;
                return false;
            }
            m_Index++;
            return true;
        }

        void IEnumerator.Reset() => throw new NotSupportedException();

        void IDisposable.Dispose()
        {
        }
    }
}
