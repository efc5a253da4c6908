using System.Collections;
using System.Collections.Generic;

partial struct BlockCollection
    : IReadOnlyCollection<IMetadataHandle>
{
    internal BlockCollection(AssemblyReader bits)
    {
        m_Bits = bits;
    }

    /// <summary>
    /// Gets the number of elements in the collection.
    /// </summary>
    public int Count => m_Bits.Header.matrix_size + m_Bits.Header.edges_count;

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    public BlockEnumerator GetBlockEnumerator()
    {
        var result = new BlockEnumerator(m_Bits);
        return result;
    }

    IEnumerator<IMetadataHandle> IEnumerable<IMetadataHandle>.GetEnumerator() => GetBlockEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetBlockEnumerator();

    public partial struct BlockEnumerator : IEnumerator<IMetadataHandle>
    {
        internal BlockEnumerator(AssemblyReader bits)
        {
            m_Bits = bits;
            // Vertex indexes are 1-based: MoveNext increments before the value is read, so it
            // yields 1 through matrix_size.
            m_VertexIndex = 0;
            // A negative edge index means the walk is still in the table-entry phase.
            m_EdgeIndex = -1;
        }

        /// <summary>
        /// Gets the element in the collection at the current position of the enumerator.
        /// </summary>
        public IMetadataHandle Current
        {
            get
            {
                // Once both indexes hold the past-the-end marker, Current returns the default
                // handle.
                if (m_EdgeIndex < 0)
                    return IMetadataHandle.FromChunkIndex(m_VertexIndex & 0xFFFFFF);
                else if (m_EdgeIndex == 0x1000000)
                    return default;
                else
                    return IMetadataHandle.FromChunkIndex((IMetadataHandle.EdgeIndex)m_EdgeIndex);
            }
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns><c>true</c> if the enumerator was successfully advanced to the next element; <c>false</c> if the enumerator has passed the end of the collection.</returns>
        public bool MoveNext()
        {
            // Edges are visited only after the last table entry. Edges are 0-based, so they run
            // from 0 to edges_count - 1.
            if (m_VertexIndex < m_Bits.Header.matrix_size)
            {
                m_VertexIndex++;
                return true;
            }
            else
            {
                if (m_EdgeIndex < m_Bits.Header.edges_count - 1)
                {
                    m_EdgeIndex++;
                    return true;
                }
                else
                {
                    // Both indexes are set to the marker so that Current leaves the table-entry
                    // branch and repeated calls keep returning false.
                    m_VertexIndex = 0x1000000;
                    m_EdgeIndex = 0x1000000;
                    return false;
                }
            }
        }
    }
}
