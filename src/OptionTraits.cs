/// <summary>
/// What an option of the resolver takes: how many values, whether it is a verb (a word without
/// a dash), and whether parsing stops after it.
/// </summary>
internal sealed class OptionTraits
{
    readonly int m_MinArgumentCount;
    readonly int m_MaxArgumentCount;
    readonly bool m_Verb;
    readonly bool m_Terminal;

    public OptionTraits(int minArgumentCount, int maxArgumentCount, bool verb = false, bool terminal = false)
    {
        m_MinArgumentCount = minArgumentCount;
        m_MaxArgumentCount = maxArgumentCount;
        m_Verb = verb;
        m_Terminal = terminal;
    }

    public int GetMinArgumentCount() => m_MinArgumentCount;

    public int GetMaxArgumentCount() => m_MaxArgumentCount;

    public bool IsVerb() => m_Verb;

    public bool IsTerminal() => m_Terminal;
}
