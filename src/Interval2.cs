/// <summary>
/// FieldMarshal table row: parent and native type blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Interval2
{
    internal int Low;
    internal int High;
}
