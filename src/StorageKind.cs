/// <summary>
/// How a file's content is stored, as FileHeader2 writes it (one byte).
/// </summary>
internal enum StorageKind
{
    None
}
