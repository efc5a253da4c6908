#nullable enable

using System.Collections.Generic;

/// <summary>
/// One parsed command-line element: the option name as given (then as resolved), its values
/// (includes) and the tokens it was read from (excludes). A positional value has no name.
/// </summary>
internal sealed class MatchOptions
{
    readonly List<string> m_Includes = new List<string>();
    readonly List<string> m_Excludes = new List<string>();
    MatchOptions2 m_Flags = (MatchOptions2)~0;
    bool? m_Preference;
    bool m_Active;
    bool m_Locked;
    int m_Level = -1;

    public string? Pattern { get; set; }

    public IList<string> GetIncludes() => m_Includes;

    public IList<string> GetExcludes() => m_Excludes;

    /// <summary>
    /// The option forms this element may be resolved as; all of them unless restricted.
    /// </summary>
    public MatchOptions2 GetFlags() => m_Flags;

    public void SetFlags(MatchOptions2 value) => m_Flags = value;

    /// <summary>
    /// True for a verb, false for an option, null while not known.
    /// </summary>
    public bool? GetPreference() => m_Preference;

    public void SetPreference(bool? value) => m_Preference = value;

    public void SetActive(bool value) => m_Active = value;

    public bool IsLocked() => m_Locked;

    public void SetLocked(bool value) => m_Locked = value;

    /// <summary>
    /// The number of a positional element among the positional ones; -1 for an option.
    /// </summary>
    public int GetLevel() => m_Level;

    public void SetLevel(int value) => m_Level = value;

    /// <summary>
    /// The element as it was written: its first token, else its name.
    /// </summary>
    public override string ToString() => m_Excludes.Count != 0 ? m_Excludes[0] : Pattern ?? string.Empty;
}
