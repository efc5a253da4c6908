/*
 * Writes a string as an escaped JSON string literal, optionally wrapped in the given quote
 * character. Two 128-entry tables mark which ASCII characters need escaping for single- or
 * double-quoted output. Characters at 128 or above always go through the escape switch, where
 * 0x85, 0x2028 and 0x2029 are always replaced and the rest only under JsonEscaping.All.
 * WriteEscaped copies unescaped runs straight from the input and writes a replacement for each
 * escaped character, and EscapeToString and Quote drive it into an in-memory writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static class JsonEscaper
{
    /// <summary>
    /// Indexed by char code; true means the character must be escaped inside a single-quoted
    /// literal. The static constructor fills both tables once.
    /// </summary>
    internal static readonly bool[] SingleQuoteEscapes = new bool[128];
    internal static readonly bool[] DoubleQuoteEscapes = new bool[128];

    /// <summary>
    /// Both tables share the control characters 0 to 0x1F and the backslash, and each adds only its
    /// own quote. The named escapes added first also fall in the 0–0x1F loop, so they are simply
    /// set twice.
    /// </summary>
    static JsonEscaper()
    {
        List<char> baseEscapingChars = new List<char>();
        baseEscapingChars.Add('\n');
        baseEscapingChars.Add('\r');
        baseEscapingChars.Add('\t');
        baseEscapingChars.Add('\\');
        baseEscapingChars.Add('\f');
        baseEscapingChars.Add('\b');
        for (int i = 0; i < 0x20; i++)
            baseEscapingChars.Add((char)i);

        foreach (var ch in baseEscapingChars.Concat(new char[] { '\'' }))
            SingleQuoteEscapes[ch] = true;

        foreach (var ch in baseEscapingChars.Concat(new char[] { '\"' }))
            DoubleQuoteEscapes[ch] = true;
    }

    /// <summary>
    /// Unescaped text is not copied one character at a time: startIndex marks the start of the
    /// pending run, which is written in one call just before each replacement. For "a\tb", the tab
    /// at i=1 flushes "a", sets startIndex to 2 and writes the tab's replacement, and the final
    /// flush writes "b".
    /// </summary>
    public static void WriteEscaped(TextWriter writer, string s, char quote, bool appendQuotes, bool[] escapeFlags, JsonEscaping jsonEscaping)
    {
        if (appendQuotes)
            writer.Write(quote);

        if (s != null)
        {
            char[] chArray = null;
            char[] chArrayHexEscape = null;
            int startIndex = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                // Every character outside the table reaches the switch; the default case decides
                // whether it is actually replaced.
                if (ch >= escapeFlags.Length || escapeFlags[ch])
                {
                    string controlCharBlock;
                    switch (ch)
                    {
                        case '\t':
                            controlCharBlock = StringDecoder.LookupString(-1017169568);
                            break;
                        case '\n':
                            controlCharBlock = StringDecoder.LookupString(-1017169559);
                            break;
                        case '\r':
                            controlCharBlock = StringDecoder.LookupString(-1017169550);
                            break;
                        case '\f':
                            controlCharBlock = StringDecoder.LookupString(-1017169541);
                            break;
                        case '\b':
                            controlCharBlock = StringDecoder.LookupString(-1017169588);
                            break;
                        case '\\':
                            controlCharBlock = StringDecoder.LookupString(-1017169579);
                            break;
                        case '\u0085': // unicode newline
                            controlCharBlock = StringDecoder.LookupString(-1017169570);
                            break;
                        case '\u2028':
                            controlCharBlock = StringDecoder.LookupString(-1017169629);
                            break;
                        case '\u2029':
                            controlCharBlock = StringDecoder.LookupString(-1017169616);
                            break;
                        default:
                            // A flagged ASCII character, or any non-ASCII one under
                            // JsonEscaping.All, gets a replacement. Other non-ASCII characters get
                            // a null block and stay in the pending run.
                            if (ch < escapeFlags.Length || jsonEscaping == JsonEscaping.All)
                            {
                                // Under HtmlCData the quote characters fall through to the numeric
                                // escape instead of a backslash form.
                                if (ch == '\'' && jsonEscaping != JsonEscaping.HtmlCData)
                                    controlCharBlock = StringDecoder.LookupString(-1017169659);
                                else if (ch == '\"' && jsonEscaping != JsonEscaping.HtmlCData)
                                    controlCharBlock = StringDecoder.LookupString(-1017169650);
                                else
                                {
                                    // The six-character buffer is allocated at most once per call
                                    // and overwritten for each numeric escape.
                                    if (chArrayHexEscape == null)
                                        chArrayHexEscape = new char[6];

                                    StringHelpers.WriteUnicodeEscape(ch, chArrayHexEscape);
                                    // This looked-up string acts as a marker that tells the write
                                    // step below to emit the buffer rather than the string itself.
                                    controlCharBlock = StringDecoder.LookupString(-1017169641);
                                }
                            }
                            else
                                controlCharBlock = null;
                            break;
                    }
                    if (controlCharBlock != null)
                    {
                        // Flush the buffer.
                        if (i > startIndex)
                        {
                            if (chArray == null)
                                chArray = s.ToCharArray();
                            writer.Write(chArray, startIndex, i - startIndex);
                        }

                        // Moves past the replaced character so a later flush does not copy it
                        // again.
                        startIndex = i + 1;

                        if (!string.Equals(controlCharBlock, StringDecoder.LookupString(-1017169641)))
                        {
                            writer.Write(controlCharBlock);
                        }
                        else
                        {
                            writer.Write(chArrayHexEscape);
                        }
                    }
                }
            }

            // startIndex stays 0 only when nothing was replaced, so the original string is written
            // whole without copying it to an array.
            if (startIndex == 0)
            {
                writer.Write(s);
            }
            else
            {
                // Flush.
                if (chArray == null)
                    chArray = s.ToCharArray();
                writer.Write(chArray, startIndex, s.Length - startIndex);
            }
        }

        if (appendQuotes)
            writer.Write(quote);
    }

    public static string Quote(string s)
    {
        return EscapeToString(s, '"', true);
    }

    public static string EscapeToString(string s, char quote, bool appendQuotes)
    {
        // An initial capacity is taken from the length of s; otherwise it is 16. It is only a buffer
        // size hint.
        int? length = s != null ? s.Length : null;
        using (var sw = StringHelpers.CreateStringWriter(length.HasValue ? length.Value : 16))
        {
            // Any quote other than a double quote selects the single-quote table.
            WriteEscaped(sw, s, quote, appendQuotes, quote == '\"' ? DoubleQuoteEscapes : SingleQuoteEscapes, JsonEscaping.HostedText);
            return sw.ToString();
        }
    }
}
