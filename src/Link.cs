/// <summary>
/// MethodSemantics table row: semantics, method and association.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Link
{
    internal MethodSemanticsKind Source;
    internal int Start;
    internal int End;
}
