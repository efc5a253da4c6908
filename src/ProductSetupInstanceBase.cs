/*
 * Serves as the base for setup instances, storing an optional installation root (trimmed of
 * trailing separators) and an optional parent. ResolvePath first renames four known file names by
 * appending ".exe", then passes the result through the overridable TransformRelativePath hook, and
 * finally joins it onto the root. ProductPath is read from
 * ProductInformationService.Default.TidyVersion.
 */
using Talrono.Evsatia.NET.Deployment;
using System.Diagnostics;
using System.IO;

abstract class ProductSetupInstanceBase : IProductSetupInstance
{
    /// <param name="installationPath">
    /// The installation path, or <c>null</c> if path is not available.
    /// </param>
    protected ProductSetupInstanceBase(
        string? installationPath,
        IProductSetupInstance? parentInstance)
    {
        m_ParentInstance = parentInstance;
        m_InstallationPath = new(installationPath);
    }

    IProductSetupInstance? m_ParentInstance;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly NormalizedDirectory m_InstallationPath;

    public string? InstallationPath => m_InstallationPath.GetDirectory();

    public virtual string? ResolvePath(string relativePath)
    {
        // A null path skips both rewrites and goes straight to Combine.
        if (relativePath != null)
            relativePath = TransformRelativePath(ToFlavoredPath(relativePath));

        return m_InstallationPath.Combine(relativePath);
    }

    protected virtual string? TransformRelativePath(string? relativePath)
    {
        return relativePath;
    }

    static string ToFlavoredPath(string relativePath)
    {
        var name = Path.GetFileName(relativePath);
        // The match is on the file name alone. For example, "bin/__CommandShim__" becomes
        // "bin/__CommandShim__.exe", while "bin/tool.txt" maps to null and stays unchanged.
        var flavoredName = name switch
        {
            "__CommandAlias__" or
            "__CommandShim__" or
            "EvsatiaWriteableData.txt" or
            "EvsatiaWriteableData.mini.txt" => AppendSuffix(name),
            _ => null
        };

        // A bare file name has an empty directory part, so "EvsatiaWriteableData.txt" becomes just
        // "EvsatiaWriteableData.txt.exe".
        if (flavoredName != null)
            relativePath = Path.Combine(Path.GetDirectoryName(relativePath) ?? string.Empty, flavoredName);

        return relativePath;
    }

    public string ProductPath => ProductInformationService.Default.TidyVersion;

    public IProductSetupInstance? ParentInstance => m_ParentInstance;

    internal static string AppendSuffix(string fileName)
    {
        return fileName + ".exe";
    }
}
