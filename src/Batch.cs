/// <summary>
/// TypeSpec table row: signature blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Batch
{
    internal int Count;
    internal object Kind;
}
