using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Caches its own assembly and a volatile dictionary of AssemblyEntry records, each with a path and
/// a volatile loaded Assembly; the isLoading flag is kept separately for each thread.
/// </summary>
internal static class ResourceLoader
{
  private static readonly Assembly assembly = typeof (ResourceLoader).Assembly;
  private static volatile Dictionary<string, ResourceLoader.AssemblyEntry> entries;
  [ThreadStatic]
  private static bool isLoading;

  static ResourceLoader()
  {
  }

  private sealed class AssemblyEntry
  {
    private readonly string path;
    private volatile Assembly loadedAssembly;

    internal AssemblyEntry(string path)
    {
      this.path = path;
    }
  }
}
