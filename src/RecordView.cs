sealed partial class RecordView
{
    readonly RecordTable m_Table;
    readonly int m_Index;
    readonly ArchiveSource m_Source;

    /// <summary>
    /// Stores the source, table and row index as given, without checking them.
    /// </summary>
    public RecordView(ArchiveSource source, RecordTable table, int index)
    {
        m_Source = source;
        m_Table = table;
        m_Index = index;
    }

    /// <summary>
    /// Each of the four field readers forwards directly to the matching read on the table.
    /// </summary>
    public uint ReadFirstField() => m_Table.ReadFirstField();

    public uint ReadSecondField() => m_Table.ReadSecondField();

    public uint ReadThirdField() => m_Table.ReadThirdField();

    public uint ReadFourthField() => m_Table.ReadFourthField();
}
