using System.IO;

static partial class UpdaterLocator
{
    static string? s_UpdaterPath;

    /// <summary>
    /// Runs once per process, so an updater that appears later is not picked up.
    /// </summary>
    static UpdaterLocator()
    {
        // The path is stored before the existence check because GetUpdaterPath reads it back; when
        // the file is missing it is cleared to null.
        s_UpdaterPath = Path.Combine(Path.GetDirectoryName(typeof(UpdaterLocator).Assembly.Location)!, UpdaterExecutableFileName);
        if (!File.Exists(GetUpdaterPath()))
            s_UpdaterPath = null;
    }
}
