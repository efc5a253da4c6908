/*
 * Holds the shared static state behind the numeric text lookups used across the program. The
 * static constructor runs once: it creates a thread-safe cache keyed by integer id, adjusts the
 * seed and marks the options as initialized. ResourceStream wraps a stream together with a
 * four-byte buffer.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

static partial class TextTable
{
    static short m_Format;
    static byte[] m_Data;
    static ConcurrentDictionary<int, string> m_Cache;
    static byte[] m_Key;
    static Options m_Options;
    static int m_Position;
    static ResourceStream m_Stream;
    static int m_Length;
    static int m_Seed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static TextTable()
    {
        m_Cache = new ConcurrentDictionary<int, string>();
        m_Seed += 648141673;
        m_Options |= Options.Initialized;
    }

    sealed class ResourceStream
    {
        public ResourceStream(Stream inner)
        {
            m_Inner = inner;
            m_Array = new byte[4];
        }

        readonly Stream m_Inner;
        readonly byte[] m_Array;
    }
}
