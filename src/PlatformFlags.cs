/// <summary>
/// What an image needs of the platform: IL only, its bitness, and the machine it was built for.
/// </summary>
[System.Flags]
enum PlatformFlags
{
    None = 0,
    ILonly = 0x1,
    Requires32bits = 0x2,
    Requires64bits = 0x4,
    Prefers32bits = 0x8,
    Ia64 = 0x10,
    Amd64 = 0x20,
    ArmV7 = 0x40,
    Arm64 = 0x80
}
