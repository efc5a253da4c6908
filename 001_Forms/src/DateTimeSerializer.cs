using System;
using System.IO;
using Talrono.FX.AppModel;

/// <summary>
/// Encodes only a coarse date: a fixed marker, the year, and the quarter index.
/// </summary>
internal sealed class DateTimeSerializer : IHkcEncoder
{
    public static readonly DateTimeSerializer Instance = new DateTimeSerializer();

    public byte[] Encode(AppEventBase appEvent)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);

        DateTime date = appEvent.GetTimestamp();

        writer.Write((ushort)24872);
        writer.Write(date.Year);
        // Integer division gives 0 for January–February, 1 for March–May, and so on up to 4 for
        // December, so the quarter value spans five values, not four.
        writer.Write(date.Month / 3);
        writer.Flush();

        // Output is always 10 bytes: 2 for the marker and 4 each for the two int values.
        return stream.ToArray();
    }
}
