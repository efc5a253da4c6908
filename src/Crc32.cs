/// <summary>
/// Precomputes the 256-entry reflected CRC-32 lookup table once, in the static constructor, and
/// returns the entry for a given byte.
/// </summary>
static class Crc32
{
    static uint[] m_table;

    static Crc32()
    {
        m_table = new uint[256];
        for (uint i = 0; i < 256; i++)
        {
            uint entry = i;
            for (int bit = 0; bit < 8; bit++)
                entry = (entry >> 1) ^ (0xEDB88320u & ~((entry & 1u) - 1u));
            m_table[i] = entry;
        }
    }

    public static uint GetTableEntry(this byte value)
    {
        var table = m_table;
        return table[value];
    }
}
