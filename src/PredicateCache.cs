/// <summary>
/// Static class with no members and no state.
/// </summary>
internal static class PredicateCache
{
}
