/// <summary>
/// Static class with no members; it holds no state.
/// </summary>
internal static class CharPredicateCache
{
}
