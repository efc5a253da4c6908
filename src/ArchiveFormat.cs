/// <summary>
/// The kind of module file that FileTypeDetector tells from a path.
/// </summary>
internal enum ArchiveFormat
{
    None,
    Dll,
    Exe,
    NetModule
}
