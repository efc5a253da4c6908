/// <summary>
/// An item known by a 32-bit value, such as a key.
/// </summary>
internal abstract class IndexedItem2
{
    private readonly uint value;

    protected IndexedItem2(uint value)
    {
        this.value = value;
    }
}
