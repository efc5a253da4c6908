/// <summary>
/// Holder for segment slots and a header signature.
/// </summary>
internal sealed class SegmentInfo {
    public Slot2[] Segments;
    public TypeSignature Header;
    public SegmentInfo() {
    }
}
