using System;

/// <summary>
/// Reads the compressed integers of metadata blobs (ECMA-335 II.23.2): one, two or four bytes,
/// big-endian, the length told by the high bits of the first byte.
/// </summary>
internal static class OperandCodec
{
    /// <summary>
    /// Reads an unsigned compressed integer at position; next is the position after it.
    /// </summary>
    public static int ReadCompressedInt(byte[] blob, int position, out int next)
    {
        return ReadCompressed(blob, position, out next, out _);
    }

    /// <summary>
    /// Reads a signed compressed integer at position: the value rotated left by one bit within its
    /// length, so the sign is the lowest bit.
    /// </summary>
    public static int ReadSignedCompressed(byte[] blob, int position, out int next)
    {
        int raw = ReadCompressed(blob, position, out next, out int length);
        int value = raw >> 1;
        if ((raw & 1) == 0)
            return value;

        switch (length)
        {
            case 1:
                return value | unchecked((int)0xFFFFFFC0);
            case 2:
                return value | unchecked((int)0xFFFFE000);
            default:
                return value | unchecked((int)0xF0000000);
        }
    }

    static int ReadCompressed(byte[] blob, int position, out int next, out int length)
    {
        if (position >= blob.Length)
            throw new BadImageFormatException();

        byte first = blob[position];
        if ((first & 0x80) == 0)
            length = 1;
        else if ((first & 0xC0) == 0x80)
            length = 2;
        else if ((first & 0xE0) == 0xC0)
            length = 4;
        else
            throw new BadImageFormatException();

        if (position + length > blob.Length)
            throw new BadImageFormatException();

        int value;
        switch (length)
        {
            case 1:
                value = first;
                break;
            case 2:
                value = (first & 0x3F) << 8 | blob[position + 1];
                break;
            default:
                value = (first & 0x1F) << 24 | blob[position + 1] << 16 | blob[position + 2] << 8 | blob[position + 3];
                break;
        }

        next = position + length;
        return value;
    }
}
