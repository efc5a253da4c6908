/// <summary>
/// The metadata table that a typed row code belongs to, named when a row number is out of range
/// (ErrorThrower.ThrowBadImageToken).
/// </summary>
internal enum ErrorCode
{
    Marker = 0x30,
}
