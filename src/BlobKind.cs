/// <summary>
/// The flags of a File row: whether the file holds metadata.
/// </summary>
enum BlobKind
{
    ContainsMetaData = 0,
    ContainsNoMetaData = 1
}
