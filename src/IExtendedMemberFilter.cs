/// <summary>
/// Adds reset and apply steps on top of IMemberFilter's include decisions.
/// </summary>
interface IExtendedMemberFilter : IMemberFilter
{
    void ResetFilter();
    void ApplyFilter();
}
