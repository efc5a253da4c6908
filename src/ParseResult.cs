using System.Collections.Generic;

/// <summary>
/// The elements that a command line or a settings file was parsed into, with the options they
/// were resolved against and the number of tokens consumed (-1 where that has no meaning).
/// </summary>
internal sealed class ParseResult
{
    public ParseResult(TreeNode7 source, MatchOptions[] items, int consumed)
    {
        Source = source;
        Items = items;
        Consumed = consumed;
    }

    public TreeNode7 Source { get; }

    public IReadOnlyList<MatchOptions> Items { get; }

    public int Consumed { get; }
}
