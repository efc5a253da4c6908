/*
 * Tests one path or many paths for a match, some calls taking a ProcessingMode.
 */
using System.Collections.Generic;

interface IPathMatcher
{
    bool MatchAll(IEnumerable<string> paths, ProcessingMode mode);
    bool MatchAny(IEnumerable<string> paths);
    bool MatchPath(string path, ProcessingMode mode);
    bool IsMatch(string path);
}
