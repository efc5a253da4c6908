/*
 * Immutable pairing of a name and a Version, set once in the constructor and exposed read-only.
 */
using System;

sealed class NamedVersion : ToolDescriptor
{
    readonly string _name;

    readonly Version _version;

    public NamedVersion( string name, Version version )
    {
        _name = name;
        _version = version;
    }

    public string Name => _name;

    public Version Version => _version;
}
