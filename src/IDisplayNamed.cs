interface IDisplayNamed
{
    /// <summary>
    /// May return null when no display name is known.
    /// </summary>
    string? GetDisplayName();
}
