using System;
using System.IO;
using Talrono.FX.AppModel;

/// <summary>
/// Encodes only a coarse date: a fixed marker, the year, and the quarter index.
/// </summary>
internal sealed class DateTimeSerializer : IAppEventEncoder
{
    public static readonly DateTimeSerializer Instance = new DateTimeSerializer();

    public byte[] Encode(AppEventBase appEvent)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);

        DateTime date = appEvent.GetTimestamp();

        writer.Write((ushort)24872);
        writer.Write(date.Year);
        // Integer division of the zero-based month gives 0 for January–March, 1 for April–June, and so on up to 3 for
        // October–December, so the quarter value spans four values.
        writer.Write((date.Month - 1) / 3);
        writer.Flush();

        // Output is always 10 bytes: 2 for the marker and 4 each for the two int values.
        return stream.ToArray();
    }
}
