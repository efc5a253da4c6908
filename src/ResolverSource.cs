sealed partial class ResolverSource
{
    AssemblyHost m_Host;
    ItemFilter m_Filter;
    Mode m_Mode;
    bool m_Enabled;

    public ResolverSource()
    {
        SetMode(Mode.Initial);
    }

    /// <summary>
    /// Delegate type of m_Filter, taking one TermNameSource item and returning a bool.
    /// </summary>
    public delegate bool ItemFilter(TermNameSource item);
}
