using System.IO;

sealed class RecordHeader6
{
    public int id;
    public int offset;
    public int size;
    public short reserved;
    public short flags;

    /// <summary>
    /// Low four bits hold the level (0 to 15), bits 8 to 10 the kind; bit 9 and bit 10 are read
    /// both as part of the kind and as the compressed and sealed flags.
    /// </summary>
    public int GetLevel() => flags & 0xF;

    public int GetKind() => (flags >> 8) & 7;

    public bool IsCompressed() => (((flags >> 9) & 1) == 1);

    public bool IsSealed() => (((flags >> 10) & 1) == 1);

    /// <summary>
    /// Arithmetic shift keeps the sign, so a set top bit yields a negative tag (-2 or -1).
    /// </summary>
    public short GetTag() => (short)(flags >> 14);

    /// <summary>
    /// Writes 16 bytes in field order: three ints, then two shorts.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(this.id);
        writer.Write(offset);
        writer.Write(size);
        writer.Write(reserved);
        writer.Write(flags);
    }
}
