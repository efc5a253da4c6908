sealed partial class LayoutTable
{
    /// <summary>
    /// Built once in the constructor and never reassigned, since the field is readonly.
    /// </summary>
    readonly TableEntry[] m_Entries;
    ICesWriter m_Writer;
    IRegistry m_Registry;
    ItemRegistry m_ItemRegistry;
    ITypeResolver2 m_TypeResolver;

    public LayoutTable()
    {
        // The twelve entries cover each combination of size (2 or 3), weight (0, 1 or 2) and kind
        // exactly once. Size 2 always pairs with start 0 and end 1, and size 3 with start 1 and
        // end 2, so end is always start plus one.
        m_Entries = new[]
        {
            CreateEntry(StringTable4.airm(-661933684), 2, 2, TableEntry.EntryKind.Secondary, 0, 1),
            CreateEntry(StringTable4.airm(-661933366), 3, 2, TableEntry.EntryKind.Secondary, 1, 2),
            CreateEntry(StringTable4.airm(-661933307), 2, 1, TableEntry.EntryKind.Secondary, 0, 1),
            CreateEntry(StringTable4.airm(-661933146), 3, 1, TableEntry.EntryKind.Secondary, 1, 2),
            CreateEntry(StringTable4.airm(-661932803), 3, 1, TableEntry.EntryKind.Primary, 1, 2),
            CreateEntry(StringTable4.airm(-661932746), 2, 2, TableEntry.EntryKind.Primary, 0, 1),
            CreateEntry(StringTable4.airm(-661932459), 3, 2, TableEntry.EntryKind.Primary, 1, 2),
            CreateEntry(StringTable4.airm(-661932382), 2, 1, TableEntry.EntryKind.Primary, 0, 1),
            CreateEntry(StringTable4.airm(-661932083), 3, 0, TableEntry.EntryKind.Primary, 1, 2),
            CreateEntry(StringTable4.airm(-661936113), 2, 0, TableEntry.EntryKind.Primary, 0, 1),
            CreateEntry(StringTable4.airm(-661935984), 2, 0, TableEntry.EntryKind.Secondary, 0, 1),
            CreateEntry(StringTable4.airm(-661935809), 3, 0, TableEntry.EntryKind.Secondary, 1, 2),
        };
    }

    /// <summary>
    /// Configures a new entry through a fixed sequence of calls. xng is called three times with a
    /// string, the size and true, and ldx with the kind and then the start, so the overload used at
    /// each call follows the argument's type.
    /// </summary>
    static TableEntry CreateEntry(string name, int size, int weight, TableEntry.EntryKind kind, int start, int end)
    {
        var entry = new TableEntry();
        entry.xnf(name);
        entry.xng(StringTable4.airm(-661933535));
        entry.xng(size);
        entry.xnh(weight);
        entry.xng(true);
        entry.ldx(kind);
        entry.ldx(start);
        entry.ldy(end);
        return entry;
    }

    sealed partial class TableEntry : InstructionEntry
    {
        /// <summary>
        /// Every entry in the table is marked with one of these two kinds, six of each.
        /// </summary>
        public enum EntryKind
        {
            Primary,
            Secondary
        }

        int m_Start;
        int m_End;
        EntryKind m_Kind;
    }
}
