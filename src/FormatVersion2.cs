/*
 * Holds a major and minor version, read as two unsigned 16-bit values, major first, and written
 * back in that same order through a BitWriter.
 */
#nullable enable

using Talrono.FX.IO;
using System.IO;

internal sealed class FormatVersion2
{
    public ushort Major;
    public ushort Minor;

    public static FormatVersion2 ReadFrom(BinaryReader reader)
    {
        var version = new FormatVersion2();
        version.Major = reader.ReadUInt16();
        version.Minor = reader.ReadUInt16();
        return version;
    }

    public void WriteTo(BitWriter writer)
    {
        writer.Write(Major);
        writer.Write(Minor);
    }
}
