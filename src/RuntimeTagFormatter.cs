/*
 * Builds a tag from a table string and, when a version is given, appends a separator and the
 * formatted version.
 */
using System;

static class RuntimeTagFormatter
{
    public static string FormatMajorMinorTag(Version? version)
    {
        string tag = StringTable4.Get(-661663509);
        if (version == null)
            return tag;

        return tag + StringTable4.Get(-662443683) + NetFrameworkVersions.FormatVersion(version);
    }
}
