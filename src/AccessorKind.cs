/// <summary>
/// The flags of a method row. The low three bits are the member access; CategoryOne to CategorySix
/// name those access levels by rank (private up to public).
/// </summary>
[System.Flags]
internal enum AccessorKind : ushort
{
    None = 0x0000,
    CompilerControlled = 0x0000,
    Private = 0x0001,
    FamAndAssem = 0x0002,
    Assembly = 0x0003,
    Family = 0x0004,
    FamOrAssem = 0x0005,
    Public = 0x0006,
    CategoryOne = Private,
    CategoryTwo = FamAndAssem,
    CategoryThree = Assembly,
    CategoryFour = Family,
    CategoryFive = FamOrAssem,
    CategorySix = Public,
    UnmanagedExport = 0x0008,
    Static = 0x0010,
    Final = 0x0020,
    Virtual = 0x0040,
    HideBySig = 0x0080,
    ReuseSlot = 0x0000,
    NewSlot = 0x0100,
    Abstract = 0x0400,
    SpecialName = 0x0800,
    PinvokeImpl = 0x2000,
    RTSpecialName = 0x1000,
    HasSecurity = 0x4000,
    RequireSecObject = 0x8000
}
