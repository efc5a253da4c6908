/*
 * Disposable lease on a lock file path; disposing it calls Unlock.
 */
using System;
using System.IO;

sealed partial class PathLease : IDisposable
{
    public PathLease(string lockFilePath)
    {
        _filePath = Path.GetFullPath(lockFilePath);
        // The directory is taken from the path as given, not from the resolved full path.
        _directoryPath = Path.GetDirectoryName(lockFilePath);
    }

    string _filePath;
    string _directoryPath;
    FileStream _stream;

    public void Dispose()
    {
        Unlock();
    }
}
