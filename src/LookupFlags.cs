/// <summary>
/// How a shell command was found: in its installation directory, or on the search path.
/// </summary>
[System.Flags]
internal enum LookupFlags
{
    None = 0,
    FromPath = 1
}
