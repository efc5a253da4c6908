/*
 * Applies two fixed replacements over and over until the string stops changing, so replacements
 * exposed by an earlier pass are also applied.
 */
using System;

static class LineEndingNormalizer
{
    public static string CollapseLineEndings(string s)
    {
        while (true)
        {
            string collapsed = s
                .Replace(StringDecoder.Decode(1979807987), "\r\n")
                .Replace(StringDecoder.Decode(1979807983), "\n");

            if (!collapsed.Equals(s, StringComparison.Ordinal))
                s = collapsed;
            else
                break;
        }
        return s;
    }
}
