/// <summary>
/// Type wrapper for a pointer to an element type, adding only a constructor.
/// </summary>
internal sealed class PointerTypeReference : ForwardingTypeWrapper {
    public PointerTypeReference(TypeSymbol elementType) : base(elementType) {
    }
}
