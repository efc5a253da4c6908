/*
 * Describes a tool as a base directory plus a path stored relative to it. The release name is the
 * base directory, the release number is the relative path, and FilePath joins a path onto the
 * base. The display name is built once and cached.
 */
using System.Diagnostics;

using Talrono.FX.IO;
using Talrono.Evsatia.NET.Deployment.Resources;

internal sealed class RelativeToolPath : IReleaseInfo
{
    readonly string relativePath;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly DirectoryPath baseDirectory;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    NameHolder? displayName;

    public RelativeToolPath(string baseDirectoryPath, string path)
    {
        baseDirectory = new DirectoryPath(baseDirectoryPath);
        relativePath = PathPolyfills.GetRelativePath(baseDirectoryPath, path);
    }

    public string GetKind() => Resources.RelativeToolPath_Kind;

    public string GetReleaseName() => baseDirectory.GetPath();

    public string GetReleaseNumber() => relativePath;

    public string FilePath(string path) => baseDirectory.CombineWith(path);

    public INamed GetDisplayName() => displayName ??= new NameHolder(Resources.RelativeToolPath_DisplayName);
}
