/// <summary>
/// StandAloneSig table row: signature blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Token
{
    internal int Tag;
}
