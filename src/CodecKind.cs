/// <summary>
/// The machine an image is built for, with the PE file header's machine numbers (ImageWriter picks
/// its relocation kind by it; ResourceHeader's GetPointerBits gives its pointer width).
/// </summary>
enum CodecKind : ushort
{
    Unknown = 0,
    I386 = 0x014C,
    Arm = 0x01C0,
    ArmNT = 0x01C4,
    Ia64 = 0x0200,
    Alpha64 = 0x0284,
    RiscV64 = 0x5064,
    RiscV128 = 0x5128,
    Amd64 = 0x8664,
    Arm64 = 0xAA64,
}
