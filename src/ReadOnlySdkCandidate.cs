/*
 * Describes one SDK found on disk through a read-only file-system view scoped to its path. It
 * carries the SDK's version, the sources that reported it, a description and its architecture.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Threading;
using Talrono.FX.Versioning;

sealed partial class ReadOnlySdkCandidate : IViewProvisionIntent, IReadOnlyFileSystemViewProvisionIntent, IReadOnlyFileSystemViewProvider
{
    string m_CachedPath;

    readonly SemanticVersion m_Version;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    EvaluateOnce<Architecture> m_Architecture;

    string m_Description;

    ComponentBase m_Component;

    readonly SearchSources m_Sources;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly ScopedFileSystemRoot m_Root;

    public ReadOnlySdkCandidate(IReadOnlyFileSystemView view, String path, SearchSources sources, String description, Architecture? architecture, SemanticVersion version)
    {
        // The root scopes the view to path, and FileSystemView hands that view out through the
        // root.
        m_Root = new ScopedFileSystemRoot(view, path);
        m_Sources = sources;
        m_Description = description;
        // A known architecture is stored as given; otherwise DetectArchitecture is handed to
        // EvaluateOnce instead of being called here.
        m_Architecture = architecture.HasValue ? new EvaluateOnce<Architecture>(architecture.Value) : new EvaluateOnce<Architecture>(DetectArchitecture);
        m_Version = version;
    }

    public IReadOnlyFileSystemView FileSystemView => m_Root.FileSystemView;
}
