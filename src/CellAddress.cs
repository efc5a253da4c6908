/*
 * Holds a reader and a code kept as an int, which is turned back into an ErrorCode2 each time a
 * range is looked up through reader.uki.
 */
#nullable enable

internal readonly struct CellAddress
{
    private readonly AssemblyReader reader;
    private readonly int code;

    internal CellAddress(AssemblyReader reader, ErrorCode2 code)
    {
        this.reader = reader;
        this.code = code.GetCode();
    }

    private ErrorCode2 ToErrorCode() => ErrorCode2.FromInt(code);

    public ErrorCode2 ReadKey() => reader.uki.GetPrimaryRange(ToErrorCode());

    public GuidRef ReadBlock() => reader.uki.GetSecondaryRange(ToErrorCode());

    /// <summary>
    /// ReadSegment calls ReadBlock again, so every call repeats the secondary-range lookup.
    /// </summary>
    public gds ReadSegment() => new gds(reader.uif.bjkl(ReadBlock()));
}
