using System.IO;

sealed class FileHeader2
{
    public int signature;
    public int version;
    public int dword1;
    public int dword2;
    public int dword3;
    public int dword4;
    public int dword5;
    public StorageKind storage;
    public byte level;
    public short word1;
    public long qword1;

    /// <summary>
    /// Fixed little-endian layout of 42 bytes: seven ints, storage as one byte, level, a short,
    /// then a long.
    /// </summary>
    public void WriteHeader(BinaryWriter writer)
    {
        writer.Write(this.signature);
        writer.Write(version);
        writer.Write(dword1);
        writer.Write(dword2);
        writer.Write(dword3);
        writer.Write(dword4);
        writer.Write(dword5);
        // Storage is narrowed to a byte, so values above 255 lose their high bits.
        writer.Write((byte)storage);
        writer.Write(level);
        writer.Write(word1);
        writer.Write(qword1);
    }
}
