/// <summary>
/// The metadata table that a typed row code belongs to, named when a row number is out of range
/// (ErrorThrower.ThrowBadImageToken).
/// </summary>
internal enum ErrorCode
{
    DeclSecurity = 0x0E,
    ManifestResource = 0x28,
    Marker = 0x30,
}
