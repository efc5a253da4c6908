using System;
using System.Text;

/// <summary>
/// The record members that the style's equality and text form use.
/// </summary>
internal sealed partial class TextStyle
{
    private Type EqualityContract => typeof(TextStyle);

    /// <summary>
    /// A record's text form lists its public members; the style keeps all of its state private, so
    /// nothing is written and the result is false.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        return false;
    }
}
