/*
 * Event data that carries an assembly key and its file kind, both fixed at construction and
 * read-only afterwards.
 */
using System;

[Flag(1)]
[ByteData(0)]
sealed class ExportEventArgs : EventArgs
{
    readonly AssemblyInfo _key;

    readonly FileKind _value;

    public ExportEventArgs(AssemblyInfo key, FileKind value)
    {
        _key = key;
        _value = value;
    }

    public AssemblyInfo GetKey() => _key;

    public FileKind GetValue() => _value;
}
