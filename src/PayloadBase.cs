/// <summary>
/// The base of the payloads that the metadata writer lays out, of a size given when known.
/// </summary>
internal abstract class PayloadBase
{
    protected PayloadBase()
    {
    }

    protected PayloadBase(uint size)
    {
        this.size = size;
    }

    protected readonly uint size;
}
