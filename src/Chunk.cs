/// <summary>
/// File table row: flags, name and hash value blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Chunk
{
    internal BlobKind Source;
    internal int Start;
    internal int Length;
}
