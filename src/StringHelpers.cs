using System.Globalization;
using System.IO;
using System.Text;

internal static class StringHelpers
{
    public static StringWriter CreateStringWriter(int capacity)
    {
        // The invariant culture keeps formatted numbers independent of the current thread culture.
        return new StringWriter(new StringBuilder(capacity), CultureInfo.InvariantCulture);
    }

    public static int? ParseNullableInt(string s)
    {
        if (s == null)
            return null;
        return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Writes a \uXXXX escape sequence of the specified character to the first six elements of the buffer.
    /// </summary>
    public static void WriteUnicodeEscape(char c, char[] buffer)
    {
        // The buffer must hold at least six chars.
        buffer[0] = '\\';
        buffer[1] = 'u';
        // Nibbles run from high to low, so 0x00E9 gives the digits for 0, 0, 14 and 9.
        buffer[2] = HexConverter.ToHexDigit(c >> 12 & 15);
        buffer[3] = HexConverter.ToHexDigit(c >> 8 & 15);
        buffer[4] = HexConverter.ToHexDigit(c >> 4 & 15);
        buffer[5] = HexConverter.ToHexDigit(c & 15);
    }
}
