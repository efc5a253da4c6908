using System;

/// <summary>
/// The error that MarkupParser2 raises on bad input, with the line and column where it stopped.
/// </summary>
internal sealed class MarkupException : Exception
{
    public MarkupException(string message, int lineNumber, int linePosition) : base(message)
    {
        LineNumber = lineNumber;
        LinePosition = linePosition;
    }

    public int LineNumber { get; }

    public int LinePosition { get; }
}
