/// <summary>
/// Record holding one 16-bit value, which is read as a single Int16 regardless of the given length
/// and written back through the writer.
/// </summary>
[Flag(1)]
[ByteData(0)]
internal class ShortValueRecord : RecordBase2
{
    short value;

    public short Value()
    {
        return value;
    }

    public void Value(short newValue)
    {
        value = newValue;
    }

    public override void ReadFrom(ExtendedBinaryReader reader, int length)
    {
        Value(reader.ReadInt16());
    }

    public override void WriteTo(CompactWriter writer)
    {
        writer.Write(Value());
    }
}
