/// <summary>
/// The fixed part of a debug directory entry.
/// </summary>
struct ResourceEntryHeader
{
    internal int Characteristics { get; set; }
    internal uint TimeDateStamp { get; set; }
    internal short MajorVersion { get; set; }
    internal short MinorVersion { get; set; }
    internal ResourceEntryKind Type { get; set; }
    internal int SizeOfData { get; set; }
    internal int AddressOfRawData { get; set; }
    internal int PointerToRawData { get; set; }
}
