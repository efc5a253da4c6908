/// <summary>
/// The format version that a symbol file's header (FileHeader3, BlockHeader) names by its date.
/// </summary>
internal enum VersionCode : uint
{
    V20000404 = 20000404
}
