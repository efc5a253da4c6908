/// <summary>
/// Composite type signature with parameter slots, a return type and a variadic flag.
/// </summary>
internal sealed class MethodSignature : TypeSignature {
    public Slot2[] Parameters;
    public TypeSignature ReturnType;
    public bool IsVariadic;
    public MethodSignature() : base(ConstantType.Composite) {
    }
}
