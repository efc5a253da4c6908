/// <summary>
/// The header of the metadata tables stream: reserved, schema version, heap sizes, reserved, the
/// valid and sorted masks, and the row count of each present table.
/// </summary>
sealed class TablesStreamHeader
{
    internal int Id;
    internal byte Kind;
    internal byte Level;
    internal byte Mode;
    internal byte Group;
    internal long Offset;
    internal long Length;
    internal int[] Indices;
}
