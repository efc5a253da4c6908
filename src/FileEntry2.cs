/// <summary>
/// Plain record of an id, category, flags, size and mode.
/// </summary>
struct FileEntry2
{
    public int Id;
    public Category Category;
    public int Flags;
    public int Size;
    public ItemMeta Mode;
}
