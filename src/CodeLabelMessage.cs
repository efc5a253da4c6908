/// <summary>
/// Carries a 16-bit code and a text label. ReadFrom and WriteTo handle the code before the label,
/// so both methods must keep that order for a written record to read back correctly.
/// </summary>
[Flag(1)]
[ByteData(0)]
sealed class CodeLabelMessage : RecordBase2
{
    short Code;

    string Label = string.Empty;

    public CodeLabelMessage() : base((ConfigHost)32, MessageFlags.VariableSize) { }

    public short GetCode() => Code;

    public void SetCode(short value) => Code = value;

    public string GetLabel() => Label;

    public void SetLabel(string value) => Label = value;

    public override void ReadFrom(ExtendedBinaryReader input, int version)
    {
        SetCode(input.ReadInt16());
        SetLabel(input.ReadString());
    }

    public override void WriteTo(CompactWriter output)
    {
        output.Write(GetCode());
        output.Write(GetLabel());
    }
}
