using System;

/// <summary>
/// The schema context a HeaderParser formats for: in strict mode an entry carries its name only.
/// </summary>
[Flags]
internal enum SchemaContextFlags
{
    None = 0,
    Strict = 1
}
