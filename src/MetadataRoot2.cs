/// <summary>
/// The metadata root: signature, version, the runtime version text, flags and the stream headers.
/// </summary>
sealed class MetadataRoot2
{
    internal int Signature;
    internal ushort MajorVersion;
    internal ushort MinorVersion;
    internal int Reserved;
    internal string Version;
    internal ushort Flags;
    internal MetadataStreamHeader[] Streams;
}
