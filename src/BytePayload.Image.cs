/// <summary>
/// The image over the wrapped memory region.
/// </summary>
internal sealed partial class BytePayload
{
    public override AssemblyImage OpenImage()
    {
        return new AssemblyImage(data);
    }
}
