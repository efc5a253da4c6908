/*
 * Pairs a relative path, exposed as Name, with a minimum required Version, and holds both
 * read-only once the object is built.
 */
using Talrono.FX;
using System;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
sealed class ComponentVersion : ComponentBase
{
    public ComponentVersion(
        string relativePath,
        Version minimumVersionRequired)
    {
        // Both arguments are checked before any field is assigned, so a null argument stops
        // construction.
        ExceptionPolyfills.ThrowIfNull(relativePath);
        ExceptionPolyfills.ThrowIfNull(minimumVersionRequired);

        this.m_Name = relativePath;
        this.m_MinimumVersionRequired = minimumVersionRequired;
    }

    readonly string m_Name;
    readonly Version m_MinimumVersionRequired;

    public string Name => this.m_Name;

    public Version MinimumVersionRequired => this.m_MinimumVersionRequired;
}
