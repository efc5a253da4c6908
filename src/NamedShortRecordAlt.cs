/// <summary>
/// Same string-then-Int16 payload as NamedShortRecord, built with the PresentationOptionsAttribute
/// key, with reads and writes going through the properties.
/// </summary>
[Flag(1)]
[ByteData(0)]
sealed class NamedShortRecordAlt : RecordBase2
{
    public NamedShortRecordAlt() : base(ConfigHost.PresentationOptionsAttribute, MessageFlags.VariableSize)
    {

    }

    string text = string.Empty;

    public string Text { get => text; set => text = value; }

    short code;

    public short Code { get => code; set => code = value; }

    /// <summary>
    /// Must stay in the same order as WriteTo: the string first, then the 16-bit code.
    /// </summary>
    public override void ReadFrom(ExtendedBinaryReader reader, int size)
    {
        Text = reader.ReadString();

        Code = reader.ReadInt16();
    }

    public override void WriteTo(CompactWriter writer)
    {
        writer.Write(Text);
        writer.Write(Code);
    }
}
