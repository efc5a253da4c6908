/// <summary>
/// MethodPtr table row.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Handle2
{
    internal int Index;
}
