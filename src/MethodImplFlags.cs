/// <summary>
/// The implementation flags of a MethodDef row.
/// </summary>
[System.Flags]
enum MethodImplFlags : ushort
{
    IL = 0x0000,
    Native = 0x0001,
    OPTIL = 0x0002,
    Runtime = 0x0003,
    Managed = 0x0000,
    Unmanaged = 0x0004,
    NoInlining = 0x0008,
    ForwardRef = 0x0010,
    Synchronized = 0x0020,
    PreserveSig = 0x0080,
    InternalCall = 0x1000
}
