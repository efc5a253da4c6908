/// <summary>
/// The flags of a Property row.
/// </summary>
[System.Flags]
enum ModifierFlags : ushort
{
    None = 0,
    SpecialName = 0x0200,
    RTSpecialName = 0x0400,
    HasDefault = 0x1000
}
