/// <summary>
/// Plain record of a tag, an index and a token node.
/// </summary>
struct TokenEntry
{
    internal int Tag;
    internal int Index;
    internal Node2 Token;
}
