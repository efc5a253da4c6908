/*
 * Turns a quoted JSON string literal back into its text. Unquote takes the first character as the
 * quote, then reads one character at a time, resolving backslash escapes through AppendEscape,
 * until the matching unescaped quote, and interns the result. The private reader extensions turn
 * end of input into null so each step can detect truncation.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Talrono.FX.Data.Json;

static class StringUnquoter
{
    private static char? ReadChar(this TextReader reader)
    {
        int c = reader.Read();
        if (c == -1)
            return null;
        return (char)c;
    }

    private static string ReadChars(this TextReader reader, int count)
    {
        var sb = new StringBuilder(count);
        for (int i = 0; i < count; i++)
        {
            char? c = reader.ReadChar();
            if (!c.HasValue)
                return null;
            sb.Append(c.Value);
        }
        return sb.ToString();
    }

    public static string Unquote(string s)
    {
        // A null input makes the StringReader constructor throw ArgumentNullException.
        var reader = new StringReader(s);
        var sb = new StringBuilder();
        // True after a lone backslash, so the next character is read as an escape code.
        bool escaped = false;

        char? ch = reader.ReadChar();
        char quote = GetQuoteChar(ch);

        while ((ch = reader.ReadChar()).HasValue)
        {
            if (ch.Value == '\\')
            {
                // A second backslash yields one literal backslash and ends the escape.
                if (escaped)
                {
                    sb.Append('\\');
                    escaped = false;
                }
                else
                {
                    escaped = true;
                }
            }
            else if (escaped)
            {
                // This branch is tested before the quote test, so an escaped quote is kept as
                // text: for 'it\'s' the escaped quote is appended, and only the final quote ends
                // the string, giving it's.
                AppendEscape(reader, ch.Value, sb);
                escaped = false;
            }
            else if (ch.Value == quote)
            {
                // Anything after the closing quote is rejected, so the literal must fill the whole
                // input.
                if (reader.Read() != -1)
                    throw new ArgumentException(StringDecoder.LookupString(-1017169633));
                return StringInterner.Intern(sb.ToString());
            }
            else
            {
                sb.Append(ch.Value);
            }
        }

        // Reached when the input ends before a closing quote, including when it ends on a lone
        // backslash.
        throw new ArgumentException(StringDecoder.LookupString(-1017169461));
    }

    private static char GetQuoteChar(char? c)
    {
        if (!c.HasValue || !JsonConvert.IsStringQuoteChar(c.Value))
            throw new ArgumentException(StringDecoder.LookupString(-1017169493));
        return c.Value;
    }

    private static void AppendEscape(TextReader reader, char c, StringBuilder sb)
    {
        switch (c)
        {
            case '"':
            case '\'':
            case '/':
                sb.Append(c);
                break;
            case 'b':
                sb.Append('\b');
                break;
            case 'f':
                sb.Append('\f');
                break;
            case 'n':
                sb.Append('\n');
                break;
            case 'r':
                sb.Append('\r');
                break;
            case 't':
                sb.Append('\t');
                break;
            case 'u':
                // Exactly four characters are taken and parsed as hexadecimal, so "0041" gives
                // 'A'. If fewer than four remain, ReadChars returns null.
                string hex = reader.ReadChars(4);
                if (hex == null)
                    throw new ArgumentException(StringDecoder.LookupString(-1017169527));
                sb.Append((char)int.Parse(hex, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo));
                break;
            default:
                // Any other character after a backslash is rejected.
                throw new ArgumentException(StringDecoder.LookupString(-1017169794));
        }
    }
}
