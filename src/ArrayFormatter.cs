/*
 * Works out the whitespace an array uses around its value separators. FormatArray scans nodes
 * outward from the array, each tagged with a level. It stores a first separator (whitespace before
 * a separator) and a last separator (whitespace after one), plus the newline style. Callers set
 * the array, call FormatArray, then read the getters.
 */
using Talrono.FX.Linq;

using Talrono.FX.Data.Json.Dom;
using System.Linq;

sealed class ArrayFormatter : JsonFormatHelper
{
    JsonArray _array;
    JsonText _firstSeparator;
    JsonText _lastSeparator;

    public JsonArray GetArray()
    {
        return _array;
    }

    public void SetArray(JsonArray value)
    {
        _array = value;
    }

    public void FormatArray()
    {
        var l = (from n in EnumerateDepthNodes(GetArray())
                 select n).Memoize();

        #region Separator

        // The first non-separator node followed only by whitespace up to a JsonValueSeparator
        // supplies the first separator; later matches are ignored.
        foreach (var node in from n in l
                             where !(n.Node is JsonValueSeparator)
                             select n)
        {
            var text = ExtractNestedIndent<JsonValueSeparator>(node);
            if (text != null)
            {
                SetFirstSeparator(text);
                break;
            }
        }

        #endregion

        #region End Separator

        foreach (var node in from n in l
                             where n.Node is JsonValueSeparator
                             select n)
        {
            var t = ExtractNestedIndent<JsonValue>(node);
            if (t != null)
            {
                // At depth two or more, the text already scaled by ExtractNestedIndent is also
                // passed through CollapseLineEndings.
                if (node.Depth >= 2)
                    t.Value = LineEndingNormalizer.CollapseLineEndings(t.Value);

                SetLastSeparator(t);
                break;
            }
        }

        if (GetLastSeparator() == null)
        {
            // Only the first JsonArray node is tried: both branches break, so its leading
            // whitespace, or nothing, decides the fallback.
            foreach (var node in from n in l
                                 where n.Node is JsonArray
                                 select n)
            {
                var text = CollectLeadingWhitespace(node);
                if (text == null)
                    break;

                SetLastSeparator(text);
                break;
            }
        }

        #endregion

        // The newline must be set before CreateIndentation below, which puts it at the front of
        // its result.
        SetNewLine(DetectNewline(l));

        if (GetFirstSeparator() == null && GetLastSeparator() == null)
        {
            // Empty array.
            SetLastSeparator(CreateIndentation(GetArray()));
        }
    }

    public JsonText GetFirstSeparator()
    {
        return _firstSeparator;
    }

    void SetFirstSeparator(JsonText value)
    {
        _firstSeparator = value;
    }

    public JsonText GetLastSeparator()
    {
        return _lastSeparator;
    }

    void SetLastSeparator(JsonText value)
    {
        _lastSeparator = value;
    }
}
