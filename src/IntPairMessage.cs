/// <summary>
/// Represents a pair of <see cref="int"/> values.
/// </summary>
[Flag(1)]
[ByteData(0)]
sealed class IntPairMessage : RecordBase2
{
    /// <summary>
    /// The first <see cref="int"/> value.
    /// </summary>
    int First;

    /// <summary>
    /// The second <see cref="int"/> value.
    /// </summary>
    int Second;

    /// <summary>
    /// Gets the first value.
    /// </summary>
    public int GetFirst() => First;

    /// <summary>
    /// Sets the first value.
    /// </summary>
    public void SetFirst(int value) => First = value;

    /// <summary>
    /// Gets the second value.
    /// </summary>
    public int GetSecond() => Second;

    /// <summary>
    /// Sets the second value.
    /// </summary>
    public void SetSecond(int value) => Second = value;

    /// <summary>
    /// Reads two 32-bit values in the order WriteTo writes them; swapping either side silently
    /// exchanges First and Second.
    /// </summary>
    public override void ReadFrom(ExtendedBinaryReader input, int version)
    {
        SetFirst(input.ReadInt32());
        SetSecond(input.ReadInt32());
    }

    /// <summary>
    /// Writes First then Second, each as four bytes, so a record always takes eight bytes here.
    /// </summary>
    public override void WriteTo(CompactWriter output)
    {
        output.Write(GetFirst());
        output.Write(GetSecond());
    }
}
