/*
 * Builds a tag from a table string and, when a version is given, appends a separator and the
 * version label.
 */
using System;

static class FullRuntimeTagFormatter
{
    public static string FormatFullTag(Version? version)
    {
        string tag = StringTable4.Get(-661659877);
        if (version == null)
            return tag;

        return tag + StringTable4.Get(-662443683) + CachedVersions.FormatVersionLabel(version);
    }
}
