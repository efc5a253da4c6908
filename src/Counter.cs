/// <summary>
/// ParamPtr table row.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Counter
{
    internal int Value;
}
