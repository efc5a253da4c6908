using System;
using System.IO;

/// <summary>
/// Represents a record without payload.
/// </summary>
internal sealed class EmptyRecord : RecordBase3
{
    /// <summary>
    /// Gets the size of the record.
    /// </summary>
    public int Size => 4;

    /// <summary>
    /// Gets the kind of the record.
    /// </summary>
    public RecordKind3 RecordKind => RecordKind3.DocumentEnd;

    /// <summary>
    /// Gets the label of the record, which is always empty.
    /// </summary>
    public string Label => string.Empty;

    /// <summary>
    /// Dumps the following node data into binary stream.
    /// </summary>
    /// <param name="writer">Binary stream of document to be written.</param>
    public void Write(BinaryWriter writer)
    {
        // The end marker is only the 4-byte header: a length of 2, then the kind.
        writer.Write((short)(Size - 2));
        writer.Write((ushort)RecordKind);
    }

    /// <summary>
    /// Gets the shared instance of the EmptyRecord class.
    /// </summary>
    public static EmptyRecord GetInstance()
    {
        // The shared instance is handed out; Read below still builds a new object each time.
        return value;
    }

    /// <summary>
    /// Reads the record from the binary reader.
    /// </summary>
    /// <param name="reader">Document input stream.</param>
    /// <param name="headerRead">
    /// Indicates whether the record header has already been consumed.
    /// <para>If true, method does not check the header.</para>
    /// </param>
    /// <returns>The record that was read.</returns>
    public static EmptyRecord Read(BinaryReader reader, bool headerRead)
    {
        // skip the header
        if (!headerRead)
        {
            // The length is read and ignored, so only the kind is validated.
            reader.ReadInt16();

            var recordType = (RecordKind3)(ushort)reader.ReadInt16();
            if (recordType != RecordKind3.DocumentEnd)
                throw new InvalidOperationException(string.Format(Resources.BAMLRecordMismatch_Reading, recordType));
        }

        // No payload follows the header, so the reader ends right after the kind.
        return new EmptyRecord();
    }

    /// <summary>
    /// Shared instance of the EmptyRecord class.
    /// </summary>
    private static readonly EmptyRecord value = new EmptyRecord();
}
