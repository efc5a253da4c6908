/// <summary>
/// Fixed 16-byte node record made of two 32-bit values followed by four 16-bit ones. WriteTo and
/// Read handle the fields in the same order, so a written header reads back unchanged, and
/// ImageWriter.WriteDirectory counts exactly these 16 bytes per node.
/// </summary>
struct NodeRecordHeader
{
    public uint PackedFlags;

    public uint timestamp;

    public ushort majorVersion;

    public ushort minorVersion;

    public ushort namedEntryCount;

    public ushort entryCount;

    public void WriteTo(ByteRope target)
    {
        target.WriteUInt32(PackedFlags);
        target.WriteUInt32(timestamp);
        target.WriteUInt16(majorVersion);
        target.WriteUInt16(minorVersion);
        target.WriteUInt16(namedEntryCount);
        target.WriteUInt16(entryCount);
    }

    public static NodeRecordHeader Read(ref BlobReader reader)
    {
        return new NodeRecordHeader
        {
            PackedFlags = reader.bfby(),
            timestamp = reader.bfby(),
            majorVersion = reader.bfbx(),
            minorVersion = reader.bfbx(),
            namedEntryCount = reader.bfbx(),
            entryCount = reader.bfbx()
        };
    }
}
