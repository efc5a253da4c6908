using System;

/// <summary>
/// The element that CommandLineParser has just parsed, handed to its TokenParsed handlers.
/// </summary>
internal sealed class ArgumentBase2 : EventArgs
{
    MatchOptions m_Argument;

    public ArgumentBase2(MatchOptions argument) => m_Argument = argument;

    public MatchOptions GetArgument() => m_Argument;

    public void SetArgument(MatchOptions argument) => m_Argument = argument;
}
