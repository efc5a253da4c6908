interface IPathResolver
{
    /// <summary>
    /// Returns null when the subkey cannot be mapped in the requested view; callers skip that
    /// entry.
    /// </summary>
    string? ResolvePath(
        string subKey,
        PathMode view);
}
