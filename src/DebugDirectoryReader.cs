/*
 * Parses three binary layouts from an AssemblyImage and checks the version fields of a CLI header;
 * malformed input becomes a BadImageFormatException. Each reader starts a Cursor at offset 0 of a
 * newly opened stream, so the calls are independent of each other and can run in any order.
 * ReadDeflatedImage reads its header with the cursor. It then decompresses the rest from a second
 * stream placed just past what the cursor consumed.
 */
using Talrono.FX.IO;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;

static class DebugDirectoryReader
{
    public static AssemblyIdentity3 ReadIdentity(AssemblyImage image)
    {
        var cursor = new Cursor(image, 0, image.OpenStream());

        // The four signature bytes are checked in order, and reading stops at the first mismatch.
        if (cursor.ReadByte() != 'R' ||
            cursor.ReadByte() != 'S' ||
            cursor.ReadByte() != 'D' ||
            cursor.ReadByte() != 'S')
        {
            throw new BadImageFormatException(StringTable2.Get(1680991646));
        }

        Guid guid = BinaryHelper.ReadGuid(ref cursor);
        int age = cursor.ReadInt32();
        string path = BinaryHelper.ReadString(ref cursor);
        return new AssemblyIdentity3(guid, age, path);
    }

    public static ManifestResource ReadManifestResource(AssemblyImage image)
    {
        var cursor = new Cursor(image, 0, image.OpenStream());

        string name = BinaryHelper.ReadString(ref cursor);
        // The data is length-prefixed: ReadSize gives the count, then exactly that many bytes are
        // read.
        byte[] data = cursor.ReadBytes(cursor.ReadSize());

        if (name.Length == 0 || data.Length == 0)
            throw new BadImageFormatException(StringTable2.Get(1680991662));

        // ToArray makes a fresh array, which AsImmutableArray wraps as it is.
        return new ManifestResource(name, ImmutableCollectionsMarshal.AsImmutableArray(data.ToArray()));
    }

    public static byte[] ReadDeflatedImage(AssemblyImage image)
    {
        var cursor = new Cursor(image, 0, image.OpenStream());

        if (cursor.ReadUInt32() != 0x4244504D)
            throw new BadImageFormatException(StringTable2.Get(1680991734));

        int size = cursor.ReadInt32();

        // A negative or oversized length from the header makes the allocation throw, and that is
        // reported as a bad image instead.
        byte[] buffer;
        try
        {
            buffer = new byte[size];
        }
        catch
        {
            throw new BadImageFormatException(StringTable2.Get(1680991497));
        }

        using (var stream = image.OpenStream())
        {
            // The new stream starts at the beginning of the image, so moving forward by the cursor
            // offset skips the magic and length fields.
            stream.Position += cursor.GetOffset();

            using (var deflateStream = new DeflateStream(stream, CompressionMode.Decompress, true))
            {
                if (size > 0)
                {
                    try
                    {
                        // ReadExactly must fill all size bytes. A stream that ends early throws
                        // EndOfStreamException and corrupt compressed data throws
                        // InvalidDataException; both are rethrown as bad-image errors.
                        deflateStream.ReadExactly(buffer, 0, buffer.Length);
                    }
                    catch (InvalidDataException e)
                    {
                        throw new BadImageFormatException(e.Message, e.InnerException);
                    }
                    catch (EndOfStreamException)
                    {
                        throw new BadImageFormatException(StringTable2.Get(1680991572));
                    }
                }

                // Any byte left after the declared size is rejected too, so the output must be
                // exactly size bytes long. With size 0 the stream must decompress to nothing.
                if (deflateStream.ReadByte() != -1)
                    throw new BadImageFormatException(StringTable2.Get(1680991572));

                return buffer;
            }
        }
    }

    /// <summary>
    /// The major version must be at least 0x0100 and the minor must equal 0x0100 exactly, so a
    /// minor of 0x0101 fails. The offending value is appended to the message in hex.
    /// </summary>
    public static void ValidateCliHeader(CliHeader header)
    {
        ushort majorVersion = header.GetMajorVersion();
        if (majorVersion < 0x0100)
            throw new BadImageFormatException(StringTable2.Get(1680991593) + HexFormatter.Format(majorVersion));

        ushort minorVersion = header.GetMinorVersion();
        if (minorVersion != 0x0100)
            throw new BadImageFormatException(StringTable2.Get(1680991593) + HexFormatter.Format(minorVersion));
    }
}
