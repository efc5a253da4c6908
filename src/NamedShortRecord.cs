/*
 * Variable-size record built with the DefAttribute key whose payload is a string followed by a
 * 16-bit integer.
 */
using System.Diagnostics;

[Flag(1)]
[ByteData(0)]
sealed class NamedShortRecord : RecordBase2
{
    public NamedShortRecord() : base(ConfigHost.DefAttribute, MessageFlags.VariableSize)
    {

    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string text = string.Empty;

    public string Text { get => text; set => text = value; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    short code;

    public short Code { get => code; set => code = value; }

    /// <summary>
    /// Reads in the same order WriteTo writes: the string first, then the Int16 code.
    /// </summary>
    public override void ReadFrom(ExtendedBinaryReader reader, int size)
    {
        text = reader.ReadString();

        code = reader.ReadInt16();
    }

    public override void WriteTo(CompactWriter writer)
    {
        writer.Write(text);
        writer.Write(code);
    }

}
