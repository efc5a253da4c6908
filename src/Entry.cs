using System;
using System.IO;
using System.Text;

/// <summary>
/// Represents a record that holds an ID, a block location and a label.
/// </summary>
internal sealed record Entry(int Id, BlockLocation Kind, string Label) : RecordBase3
{
    /// <summary>
    /// Gets the size of the record, rounded up to a multiple of 4.
    /// </summary>
    public int Size => RoundingMath.RoundUp(14 + Encoding.UTF8.GetByteCount(Label) + 1, 4, 0);

    /// <summary>
    /// Gets the kind of the record.
    /// </summary>
    public RecordKind3 RecordKind => RecordKind3.Member;

    /// <summary>
    /// Dumps the following node data into binary stream.
    /// </summary>
    /// <param name="writer">Binary stream of document to be written.</param>
    public void Write(BinaryWriter writer)
    {
        // record header
        writer.Write((short)(Size - 2));
        // The length field excludes its own 2 bytes. For a 20-byte record, for example, it stores
        // 18.
        writer.Write((ushort)RecordKind);

        // The payload is a 4-byte ID, then the block location, then the UTF-8 label and a single
        // zero terminator. Size assumes 14 bytes before the label.
        writer.Write(Id);
        Kind.Write(writer);

        writer.Write(Encoding.UTF8.GetBytes(Label));
        writer.Write((byte)0);

        // Padding aligns to 4 relative to the stream start, which matches Size only if the record
        // began on a 4-byte boundary.
        BinaryExtensions.PadTo(writer.BaseStream, 4);
    }

    /// <summary>
    /// Reads the record from the binary reader.
    /// </summary>
    /// <param name="reader">Document input stream.</param>
    /// <param name="headerRead">
    /// Indicates whether the record header has already been consumed.
    /// <para>If true, method does not check the header and resumes reading from payload.</para>
    /// </param>
    /// <returns>The record that was read.</returns>
    public static Entry Read(BinaryReader reader, bool headerRead)
    {
        if (!headerRead)
        {
            // skip the header
            reader.ReadInt16();
            // The length field is discarded, so a record whose length disagrees with its contents
            // is not detected here.
            var recordType = (RecordKind3)(ushort)reader.ReadInt16();
            if (recordType != RecordKind3.Member)
                throw new InvalidOperationException(string.Format(Resources.BAMLRecordMismatch_Reading, recordType));
        }

        var id = reader.ReadInt32();
        var kind = BlockLocation.Read(reader);
        // The alignment padding after the terminator is consumed, so the next record starts
        // right after it.
        var label = BinaryExtensions.ReadNullTerminatedString(reader);

        var entry = new Entry(id, kind, label);
        reader.ReadBytes(entry.Size - 14 - Encoding.UTF8.GetByteCount(label) - 1);
        return entry;
    }
}
