/// <summary>
/// The suit of a CardCode (low nibble 6-8 or 10-15); None where the code holds a rank.
/// </summary>
internal enum SuitCode : byte
{
    None = 0
}
