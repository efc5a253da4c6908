/*
 * Merges several version sources into one, putting the lowest Priority value first and, among
 * equal priorities, the highest Version. Name, Version, Title and Description come from that
 * leading source. Availability, paths and marker lookups consult the children in order. The merged
 * candidate is built on first access and cached.
 */
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

sealed class PrioritizedSourceGroup : IVersionSource
{
    #region Construction

    public PrioritizedSourceGroup(
        IEnumerable<IVersionSource> selection)
    {
        // This ordering is what makes index 0 the leading source. An empty selection leaves
        // _children empty, so the index-based properties throw.
        _children = [.. selection
            .OrderBy(i => i.Priority)
            .ThenByDescending(i => i.Version)];
    }

    readonly IReadOnlyList<IVersionSource> _children;

    VersionCandidate? _candidate;

    #endregion

    #region Properties

    public string Name =>
        _children[0].Name;

    public Version Version =>
        _children[0].Version;

    public bool IsAvailable =>
        _children.Any(i => i.IsAvailable);

    public Architecture Architecture
    {
        get
        {
            if (Candidate.Architecture is var architecture && architecture != null)
                return architecture.Value;

            return _children[0].Architecture;
        }
    }

    public string Title =>
        _children[0].Title;

    public string Description =>
        _children[0].Description;

    public VersionCandidate Candidate =>
        _candidate ??= CreateCandidate();

    /// <summary>
    /// Borrows an architecture when the leading candidate lacks one. The first child whose
    /// candidate has an architecture supplies it, combined with the leading candidate's version and
    /// edition.
    /// </summary>
    VersionCandidate CreateCandidate()
    {
        var info = _children[0].Candidate;

        if (info.Architecture is not null)
            return info;

        var architecture = _children
            .Select(i => i.Candidate.Architecture)
            .FirstOrDefault(i => i.HasValue);

        if (architecture is not null)
        {
            return new ArchitectureRange(
                info.Version,
                info.Edition,
                architecture);
        }
        else
        {
            return info;
        }
    }

    public PathSet Paths =>
        _children.Select(i => i.Paths).Aggregate((a, b) => a | b);

    /// <summary>
    /// Returns the first child path that exists on disk. If none does, the leading child's path is
    /// returned anyway.
    /// </summary>
    public string ResolvePath(string? suffix)
    {
        var installFolders = _children.Select(i => i.ResolvePath(suffix)).Memoize();

        return installFolders.FirstOrDefault(Talrono.FX.IO.PathPolyfills.Exists)
            ?? installFolders.First();
    }

    public T? FindFirst<T>() where T : class, IVersionMarker =>
        _children.Select(i => i.FindFirst<T>()).FirstOrDefault(i => i is not null);

    #endregion
}
