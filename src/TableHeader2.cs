/*
 * Stores four int fields that Write emits and Read reads back in the same order (signature, flags,
 * offset, length), 16 bytes in all.
 */
using System.IO;

internal sealed class TableHeader2
{
    public int signature;
    public int flags;
    public int offset;
    public int length;

    public void Write(BinaryWriter writer)
    {
        writer.Write(this.signature);
        writer.Write(this.flags);
        writer.Write(this.offset);
        writer.Write(this.length);
    }

    /// <summary>
    /// Reads four 32-bit ints in write order and assigns them to a new header.
    /// </summary>
    public static TableHeader2 Read(BinaryReader reader)
    {
        TableHeader2 header = new TableHeader2();
        int num1 = reader.ReadInt32();
        int num2 = reader.ReadInt32();
        int num3 = reader.ReadInt32();
        int num4 = reader.ReadInt32();
        header.signature = num1;
        header.flags = num2;
        header.offset = num3;
        header.length = num4;
        return header;
    }
}
