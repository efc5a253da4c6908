/// <summary>
/// FieldPtr table row.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct FieldPtrEntry
{
    internal int Value;
}
