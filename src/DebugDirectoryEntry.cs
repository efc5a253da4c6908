/// <summary>
/// One debug directory entry of an image: its header and the data it points at.
/// </summary>
sealed class DebugDirectoryEntry
{
    byte[] data;

    internal ResourceEntryHeader Header { get; set; }

    internal byte[] GetData()
    {
        return data;
    }

    internal void SetData(byte[] value)
    {
        data = value;
    }
}
