/// <summary>
/// EventMap table row: parent type and first event.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Range
{
    internal int Min;
    internal int Max;
}
