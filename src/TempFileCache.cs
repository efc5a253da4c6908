/*
 * Hands out a working directory under the system temp path and builds random file paths inside it.
 * A flag read from the host task context at construction picks the mode. In persistent mode one
 * shared directory is reused and emptied on first use. Otherwise each instance gets its own random
 * subdirectory, which Dispose deletes along with any paths recorded by TrackFile. The directory is
 * only created when WorkingDirectory is first read, and Dispose raises Disposing before any
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;

[Export(typeof(HelperFactory))]
sealed class TempFileCache : IDisposable, HelperFactory
{
    [ImportingConstructor]
    public TempFileCache(IHostContext api)
    {
        // The flag is fixed for the life of the instance and decides both the directory layout and
        // whether Dispose removes anything.
        _managed = api.TaskContext.IsParallelized(StringTable4.airm(-662118768));
    }

    string _persistentDirectory;

    readonly bool _managed;

    List<string> _filesToDelete = null;

    public string WorkingDirectory
    {
        get
        {
            // The first read creates the directory, and in persistent mode also clears it; later
            // reads return the cached path.
            if (_persistentDirectory == null)
                _persistentDirectory = GetNonPersistentDirectory();
            return _persistentDirectory;
        }
    }

    string GetNonPersistentDirectory()
    {
        string path;


        // A random final segment under two fixed segments gives each instance a directory of its
        // own.
        if (!IsPersistent)
        {
            path = Path.Combine(
                Path.GetTempPath(),
                StringTable4.airm(-662464589),
                StringTable4.airm(-662118726),
                Path.GetRandomFileName());
        }
        else
        {
            path = Path.Combine(
                Path.GetTempPath(),
                StringTable4.airm(-662464589));

            var helperFile = StringTable4.airm(-662118582);

            // The shared directory is emptied of leftover files and subdirectories, except files
            // whose names end with the helper name. A failure on any single entry is swallowed, so
            // locked items simply stay.
            if (Directory.Exists(path))
            {
                foreach (var file in Directory.GetFiles(path))
                {
                    if (file.EndsWith(helperFile, StringComparison.OrdinalIgnoreCase))
                        continue;

                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
                foreach (var directory in Directory.GetDirectories(path))
                {
                    try
                    {
                        Directory.Delete(directory, true);
                    }
                    catch
                    {
                    }
                }
            }
        }

        // CreateDirectory does nothing when the path already exists, so the reused shared
        // directory is fine.
        Directory.CreateDirectory(path);
        return path;
    }

    public event EventHandler Disposing;

    void OnDispose()
    {
        Disposing?.Invoke(this, EventArgs.Empty);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void Dispose()
    {
        OnDispose();

        // Cleanup runs only for non-persistent instances whose directory was actually created; the
        // shared persistent directory is left for the next clear.
        if (!IsPersistent && _persistentDirectory != null)
        {
            // Try to collect garbage first in order to force closing
            // all hanging file handles.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

            try
            {
                Directory.Delete(_persistentDirectory, true);
            }
            catch
            {
                // Exception causes are numerous:
                //      The directory is in use by other process.
                //      The user does not have permission.
                //      etc
                // Just fail silently.
            }

            // Tracked files are deleted one by one, since they need not lie inside the working
            // directory; paths that no longer exist are skipped.
            if (_filesToDelete != null)
            {
                foreach (var fileName in _filesToDelete)
                {
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }

    public bool IsPersistent => _managed;

    public string CreateTempFilePath(string extension)
    {
        var path = Path.GetRandomFileName();
        // The extension is appended exactly as given, so the caller supplies the dot:
        // "abcdefgh.xyz" plus ".tmp" gives "abcdefgh.xyz.tmp".
        path += extension;

        path = Path.Combine(WorkingDirectory, path);
        return path;
    }

    public ICacheSession ReserveFile()
    {
        var result = new CacheSession(this);
        return result;
    }

    internal void TrackFile(string item)
    {
        // The lock covers both the lazy creation of the list and the Add, so concurrent callers
        // cannot lose entries.
        lock (this)
        {
            if (_filesToDelete == null)
                _filesToDelete = new List<string>();

            _filesToDelete.Add(item);
        }
    }
}
