/// <summary>
/// Immutable carrier of an id, two version numbers, a kind, an offset, a size and a count, exposed
/// only through getters; the extension class below maps a machine kind to its pointer width.
/// </summary>
readonly struct ResourceHeader
{
    public ResourceHeader(
        uint id,
        ushort majorVersion,
        ushort minorVersion,
        ResourceKind2 kind,
        int offset,
        int size,
        int count)
    {
        m_id = id;
        m_majorVersion = majorVersion;
        m_minorVersion = minorVersion;
        m_kind = kind;
        m_offset = offset;
        m_size = size;
        m_count = count;
    }

    readonly uint m_id;

    readonly ushort m_majorVersion;

    readonly ushort m_minorVersion;

    readonly ResourceKind2 m_kind;

    readonly int m_offset;

    readonly int m_size;

    readonly int m_count;

    public uint GetId()
    {
        return m_id;
    }

    public ushort GetMajorVersion()
    {
        return m_majorVersion;
    }

    public ushort GetMinorVersion()
    {
        return m_minorVersion;
    }

    public ResourceKind2 GetKind()
    {
        return m_kind;
    }

    public int GetOffset()
    {
        return m_offset;
    }

    public int GetSize()
    {
        return m_size;
    }

    public int GetCount()
    {
        return m_count;
    }

    /// <summary>
    /// True only when the minor version equals 0x504D; the major version is not checked.
    /// </summary>
    public bool HasExpectedMarker()
    {
        return GetMinorVersion() == 0x504D;
    }
}

static class ArchitectureExtensions
{
    /// <summary>
    /// Returns 64 for five 64-bit machine kinds, 128 for RiscV128, and 32 for every other value,
    /// including unknown ones.
    /// </summary>
    public static int GetPointerBits(this CodecKind machine)
    {
        switch (machine)
        {
            case CodecKind.Amd64:
            case CodecKind.Arm64:
            case CodecKind.Ia64:
            case CodecKind.Alpha64:
            case CodecKind.RiscV64:
                return 64;

            case CodecKind.RiscV128:
                return 128;
        }

        return 32;
    }
}
