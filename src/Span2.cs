/// <summary>
/// FieldRVA table row: RVA and field.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Span2
{
    internal int Start;
    internal int End;
    internal SectionKind Owner;
}
