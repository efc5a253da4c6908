/// <summary>
/// The CLR header of an image: its size and runtime version, the metadata directory, the flags, the
/// entry point token, and the resources, strong name signature, code manager, vtable fixups and
/// export address table directories.
/// </summary>
sealed class PeHeader
{
    internal int headerSize;
    internal ushort majorVersion;
    internal ushort minorVersion;
    internal Coordinate textSection;
    internal int rvaBase;
    internal int fileAlignment;
    internal Coordinate dataSection;
    internal Coordinate relocSection;
    internal Coordinate resourceSection;
    internal Coordinate importSection;
    internal Coordinate debugSection;
}
