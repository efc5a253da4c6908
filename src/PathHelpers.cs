/*
 * Path helpers for full-path building, prefix tests that allow wildcard patterns, and finding
 * where a matched root ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrono.FX.IO;
using Talrono.FX.Linq;

static class PathHelpers
{
  public static String CombineFullPath(String a, String? b)
  {
    var result = Path.GetFullPath(Path.Combine(a, b ?? String.Empty));
    // A null b marks a directory, so a trailing separator is appended.
    if (b is null)
      result += Path.DirectorySeparatorChar;
    return result;
  }

  public static Boolean IsPathUnder(String a, String b)
  {
    if (WildcardMatcher.IsWildcardPattern(b))
      return FileSystem.SplitPath(a).StartsWith(FileSystem.SplitPath(b), WildcardMatcher.PathEqualityComparer.Instance);
    else
      return FileSystem.PathStartsWith(a, b);
  }

  /// <summary>
  /// The first entry of l that contains b wins, so order matters. The result is that entry's
  /// separator count plus one. It is null when nothing matches.
  /// </summary>
  public static Index? FindSeparatorIndex(IEnumerable<String> l, String b)
  {
    foreach (var i in l)
    {
      if (IsPathUnder(b, i))
        return i.Count(c => c == Path.DirectorySeparatorChar) + 1;
    }
    return default;
  }
}
