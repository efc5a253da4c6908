/// <summary>
/// A record that reads its fields from an <see cref="ExtendedBinaryReader"/> (given the length or
/// version the stream holds for it) and writes them to a <see cref="CompactWriter"/>.
/// </summary>
internal abstract class RecordBase2
{
    protected RecordBase2()
    {
    }

    /// <summary>
    /// A record that tells its kind and how it is laid out on the wire.
    /// </summary>
    protected RecordBase2(ConfigHost kind, MessageFlags flags)
    {
        Kind = kind;
        Flags = flags;
    }

    public ConfigHost Kind { get; }

    public MessageFlags Flags { get; }

    public abstract void ReadFrom(ExtendedBinaryReader reader, int length);

    public abstract void WriteTo(CompactWriter writer);
}
