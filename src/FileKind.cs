using System;

/// <summary>
/// How a file was found for an assembly (ExportEventArgs, AssemblyLocator).
/// </summary>
[Flags]
internal enum FileKind
{
    None = 0,
    Forced = 1
}
