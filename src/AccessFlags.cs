/// <summary>
/// The flags of a parameter row.
/// </summary>
[System.Flags]
internal enum AccessFlags : ushort
{
    None = 0,
    In = 0x0001,
    Out = 0x0002,
    Optional = 0x0010,
    HasDefault = 0x1000,
    HasFieldMarshal = 0x2000
}
