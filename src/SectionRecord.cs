/*
 * Writes an OffsetValue followed by a 32-bit length to a BinaryWriter.
 */
using System.IO;

internal sealed class SectionRecord
{
    public readonly OffsetValue section;
    public readonly int length;

    public SectionRecord(OffsetValue section, int length)
    {
        this.section = section;
        this.length = length;
    }

    public void WriteTo(BinaryWriter writer)
    {
        this.section.WriteValue(writer);
        writer.Write(this.length);
    }
}
