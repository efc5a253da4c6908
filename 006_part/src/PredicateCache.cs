internal static class PredicateCache
{
}
