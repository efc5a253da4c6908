/*
 * Holds a fixed-layout file header: a 32-bit kind code, an index, a version and a Guid. Read
 * parses these fields in that order, and Write4 emits them in the same order, so the two must
 * change together.
 */
using System;
using Talrono.FX.IO;
using System.IO;
using System.Runtime.InteropServices;

sealed class FileHeader3
{
    public VersionCode kind = 0;

    public int index = 0;

    public int version = 0;

    public Guid id = Guid.Empty;

    public static FileHeader3 Read(BinaryReader reader)
    {
        var header = new FileHeader3();

        header.kind = (VersionCode)reader.ReadUInt32();

        header.index = reader.ReadInt32();

        header.version = reader.ReadInt32();

        header.id = BinaryExtensions.ReadGuid(reader);

        return header;
    }

    /// <summary>
    /// The Guid goes out as its 16-byte array form, after the three 32-bit fields.
    /// </summary>
    public void Write4(BitWriter writer)
    {
        writer.Write((uint)kind);
        writer.Write(index);
        writer.Write(version);
        writer.Write(id.ToByteArray());
    }
}
