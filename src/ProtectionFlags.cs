using System;

/// <summary>
/// How ISession.Protect protects a name.
/// </summary>
[Flags]
internal enum ProtectionFlags
{
    None = 0
}
