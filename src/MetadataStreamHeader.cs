/// <summary>
/// One stream header of the metadata root: the stream's offset from the root, its size and its name.
/// </summary>
sealed class MetadataStreamHeader
{
    internal int rangeStart;
    internal int rangeEnd;
    internal string rangeLabel;
}
