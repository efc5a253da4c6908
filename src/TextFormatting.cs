using System;

internal static class TextFormatting
{
    /// <summary>
    /// Removes trailing periods and spaces.
    /// </summary>
    public static string TrimTrailingPunctuation(string text)
    {
        return text.TrimEnd('.', ' ');
    }

    /// <summary>
    /// Ends a non-empty label with a colon.
    /// </summary>
    public static string EnsureTrailingColon(string text)
    {
        // An empty label stays empty, and labels already ending in a colon or an ellipsis are kept
        // as they are. Example: "Name " becomes "Name:".
        if (text.Length != 0 &&
            !text.EndsWith(SR.EllipsisChar) &&
            !text.EndsWith(SR.ColonSuffix) &&
            !text.EndsWith(SR.ThreeDotEllipsis))
        {
            return text.TrimEnd(' ', ':') + SR.ColonSuffix;
        }

        return text;
    }

    /// <summary>
    /// Appends a value to a label, separated by the field separator.
    /// </summary>
    public static string AppendWithSeparator(string text, string value)
    {
        // Example: ("Name", "x") gives "Name:  x". An empty label gives just the value.
        text = EnsureTrailingColon(text);
        if (!string.IsNullOrEmpty(text))
            text += SR.FieldSeparator;
        text += value;
        return text;
    }
}
