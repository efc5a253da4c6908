/*
 * Converts an assembly's escaped code base URI into a local file path.
 */
using System;
using System.Reflection;

static class AssemblyExtensions
{
    public static string GetAssemblyPath(this Assembly assembly)
    {
        return new Uri(assembly.EscapedCodeBase!).LocalPath;
    }
}
