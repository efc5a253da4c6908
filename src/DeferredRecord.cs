/// <summary>
/// The listing record of MarkupBinaryWriter.WriteDeferredElement: the start of a keyed element.
/// </summary>
internal sealed class DeferredRecord : ElementRecord
{
	public DeferredRecord()
		: base(ListingKind.KeyElementStart)
	{
	}
}
