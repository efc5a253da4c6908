using System;

/// <summary>
/// The options of IAssemblyResolver.EnumerateNames; no caller sets one yet, so only the empty
/// value is named.
/// </summary>
[Flags]
internal enum NameEnumerationOptions
{
    None = 0
}
