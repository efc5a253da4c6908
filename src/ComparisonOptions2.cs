/*
 * Holds settings for a comparison. The enabled and debug flags and a NameComparer, which starts as
 * NameComparer.Generic(), can be changed at any time through get and set method pairs. The
 * assembly groups and the ScopedItem transform can be set only during object initialization.
 */
#nullable enable

using System;
using System.Collections.Generic;

internal sealed class ComparisonOptions2
{
    bool m_Enabled;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0032")]
    readonly IReadOnlyList<IReadOnlyList<AssemblyInfo>>? m_Groups;

    bool m_Debug;

    readonly Func<ScopedItem?, ScopedItem>? m_Transform;

    NameComparer m_Cache = NameComparer.Generic();

    public ComparisonOptions2() { }

    public bool GetEnabled() => m_Enabled;

    public void SetEnabled(bool value) => m_Enabled = value;

    public NameComparer GetCache() => m_Cache;

    public void SetCache(NameComparer value) => m_Cache = value;

    public IReadOnlyList<IReadOnlyList<AssemblyInfo>>? Groups
    {
        get => m_Groups;
        init => m_Groups = value;
    }

    public bool GetDebug() => m_Debug;

    public void SetDebug(bool value) => m_Debug = value;

    public Func<ScopedItem?, ScopedItem>? Transform
    {
        get => m_Transform;
        init => m_Transform = value;
    }
}
