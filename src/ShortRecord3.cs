/// <summary>
/// Record holding one 16-bit integer: ReadFrom takes exactly two bytes whatever length says, and
/// WriteTo writes the same short back, so the two stay symmetric.
/// </summary>
[FlagAttribute(1)]
[ByteDataAttribute(0)]
internal class ShortRecord3 : RecordBase2
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private short shortValue;
    public short GetShortValue()
    {
        return shortValue;
    }
    public void SetShortValue(short value)
    {
        shortValue = value;
    }
    public override void ReadFrom(ExtendedBinaryReader reader, int length)
    {
        shortValue = reader.ReadInt16();
    }
    public override void WriteTo(CompactWriter writer)
    {
        writer.Write(shortValue);
    }
}
