/// <summary>
/// A record that reads its fields from an <see cref="ExtendedBinaryReader"/> (given the length or
/// version the stream holds for it) and writes them to a <see cref="CompactWriter"/>.
/// </summary>
internal abstract class RecordBase2
{
    public abstract void ReadFrom(ExtendedBinaryReader reader, int length);

    public abstract void WriteTo(CompactWriter writer);
}
