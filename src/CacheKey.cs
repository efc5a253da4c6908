/// <summary>
/// The kind of a <see cref="RopeLocator"/> (and the key that ItemFinder and ValueSlot carry); it is
/// only stored and compared, and no file calls a member of it, so it has none.
/// </summary>
sealed class CacheKey
{
}
