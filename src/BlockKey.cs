/// <summary>
/// The key of a block of a compressed payload.
/// </summary>
internal readonly struct BlockKey
{
}
