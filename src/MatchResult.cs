/// <summary>
/// How a name given on the command line matches one option of the resolver.
/// </summary>
internal enum MatchResult
{
    Inadequate,
    Approximate,
    Exact,
}
