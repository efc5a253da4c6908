/// <summary>
/// Record holding one string, tagged Text4 and Inline through its base constructor. On disk the
/// string is followed by two 32-bit integers: WriteTo emits zeros, and ReadFrom reads and discards
/// them, ignoring length.
/// </summary>
[FlagAttribute(1)]
[ByteDataAttribute(0)]
internal sealed class TextRecord4 : RecordBase2
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string text = string.Empty;
    public TextRecord4()
        : base(ConfigHost.Text4, MessageFlags.Inline)
    {
    }
    public string GetText()
    {
        return text;
    }
    public void SetText(string value)
    {
        text = value;
    }
    public override void ReadFrom(ExtendedBinaryReader reader, int length)
    {
        text = reader.ReadString();
        reader.ReadInt32();
        reader.ReadInt32();
    }
    public override void WriteTo(CompactWriter writer)
    {
        writer.Write(text);
        writer.Write(0);
        writer.Write(0);
    }
}
