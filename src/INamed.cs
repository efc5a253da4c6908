interface INamed
{
    /// <summary>
    /// May return null when no title is known.
    /// </summary>
    string? GetTitle();
}
