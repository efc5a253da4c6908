/// <summary>
/// The rank of a CardCode (low nibble 0-5 or 9); 0 also where the code holds a suit.
/// </summary>
internal enum RankCode : byte
{
}
