using System;

/// <summary>
/// How IPathMatcher matches paths: Local matches against the primary direct entries, otherwise the
/// shared ones.
/// </summary>
[Flags]
internal enum ProcessingMode
{
    None = 0,
    Local = 1
}
