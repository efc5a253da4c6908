/*
 * Resolves a path against its own base directory first. It falls back to the parent instance's
 * result only when the local entry does not exist and the parent returns a different path that
 * does exist. Otherwise it returns the local path, even if that path is missing.
 */
using Talrono.Evsatia.NET.Deployment;
using Talrono.FX.IO;

sealed class OverrideSetupInstance(string baseDirectory, IProductSetupInstance? parentInstance) : ProductSetupInstanceBase(baseDirectory, parentInstance)
{
    public override string ResolvePath(string path)
    {
        var filePath = base.ResolvePath(path);

        if (FileSystem.EntryExists(filePath))
            return filePath;

        var parent = ParentInstance;
        if (parent != null)
        {
            var parentFilePath = parent.ResolvePath(path);
            if (parentFilePath != null && !parentFilePath.Equals(filePath, FileSystem.PathComparison) &&
                FileSystem.EntryExists(parentFilePath))
                filePath = parentFilePath;
        }

        return filePath;
    }
}
