/*
 * An immutable TargetHost that holds the name and version exactly as given.
 */
using System;

sealed class VersionedName2 : TargetHost
{
    readonly string name;
    readonly Version version;

    public VersionedName2(string name, Version version)
    {
        this.name = name;
        this.version = version;
    }

    public string Name => name;

    public Version Version => version;
}
