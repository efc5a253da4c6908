/*
 * Reports an automated environment when either of two environment variables, named through
 * StringTable, holds a non-blank value.
 */
#nullable enable
using System;
using System.Collections.Concurrent;

static class BuildEnvironment
{
    public static bool IsAutomatedEnvironment()
    {
        return
            !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(StringTable.GetString(1667135825))) ||
            !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(StringTable.GetString(1667135867)));
    }
}
