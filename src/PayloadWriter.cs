/*
 * Writes one entry as a header holding its token and its serialized length rounded up by
 * RoundingMath, then the entry's bytes, then padding to a 4-byte boundary. ComputeSize adds two
 * uint widths to that same rounded length.
 */
using System.IO;

sealed class PayloadWriter
{
    EntryData entry;

    public PayloadWriter(EntryData entry)
    {
        this.entry = entry;
    }

    public PayloadWriter(EntryInfo entry)
    {
        this.entry = entry;
    }

    public int ComputeSize()
    {
        int length = ((IBinarySerializable)entry).GetSerializedSize();
        return sizeof(uint) * 2 + RoundingMath.RoundUp(length, sizeof(uint), 0);
    }

    public void Write(BinaryWriter writer)
    {
        var header = new IntPair();
        header.First = (int)(uint)entry.GetToken();
        int length = ((IBinarySerializable)entry).GetSerializedSize();
        header.Second = RoundingMath.RoundUp(length, sizeof(uint), 0);

        header.Write(writer);
        ((IBinarySerializable)entry).WriteTo(writer);
        BinaryExtensions.PadTo(writer.BaseStream, 4);
    }
}
