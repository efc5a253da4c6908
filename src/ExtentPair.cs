/// <summary>
/// Pair of unsigned 32-bit bounds held in Low and High.
/// </summary>
struct ExtentPair
{
    public uint Low;
    public uint High;
}
