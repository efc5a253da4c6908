/// <summary>
/// Type wrapper for an array of an element type; it names itself by adding a fixed suffix, and it
/// accepts a marker type whose unwrapped inner type the element type accepts.
/// </summary>
internal sealed class ArrayTypeSymbol : ForwardingTypeWrapper, ChainNode, IHasMetadata, IGenericTarget, Attribute2, IDescriptor, IMembered {
    public ArrayTypeSymbol(TypeSymbol elementType) : base(elementType) {
        // Classes this array symbol's context as ConstantType.Composite.
        context = ConstantType.Composite;
    }
    protected internal override string ResolveName(string name) {
        return base.ResolveName(name) + StringTable2.Get(1680913653);
    }
    internal override bool IsCompatibleWith(TypeSymbol other) {
        if (other == null) {
            return false;
        }
        // For a marker, one level is unwrapped; a match needs GetDisplayName() to be false on the
        // inner type and the element type to accept it, otherwise the general check decides.
        if (TermExtensions.IsMarker(other)) {
            TypeSymbol inner = TermExtensions.UnwrapOnce(other);
            if (!inner.GetDisplayName() && GetElementType().IsCompatibleWith(inner)) {
                return true;
            }
        }
        return TypeSymbol.IsCompatibleCore(this, other);
    }
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetSimpleName() {
        return string.Concat(GetElementType().AsNamedNode().GetFullName(), StringTable2.Get(1680913653));
    }
}
