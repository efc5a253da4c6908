/// <summary>
/// GenericParamConstraint table row: owner and constraint.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Limits
{
    internal int Min;
    internal int Max;
}
