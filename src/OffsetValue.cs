using System.IO;

internal struct OffsetValue
{
    private int value;

    public OffsetValue(int value)
    {
        this.value = value;
    }

    public void WriteValue(BinaryWriter writer)
    {
        writer.Write(value);
    }
}
