internal static class CharPredicateCache
{
}
