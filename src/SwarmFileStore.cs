/*
 * Keeps a per-ID text table of attached file paths under local application data, so processes that
 * open the same ID share one table. Each row is a two-letter drive tag, '*', and a full path, and
 * a row whose first character is '#' counts as removed. Every operation first takes the lease on
 * the sibling .lock file, opens the table with no sharing, and releases the lease in a finally
 * block. AttachFile appends rows, and DetachFile marks a row and deletes the table once no live
 * row is left. TouchFiles reads the rows, optionally detaches or clears them, orders them by drive
 * kind, and then touches each file or hands its path to a callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Talrono.Evsatia.NET.FileSwarm;
using Talrono.FX;
using Talrono.FX.Data.Encoding;
using Talrono.FX.Text;

#nullable enable
sealed class SwarmFileStore
    : IFileSwarm
{
    public SwarmFileStore(string fileSwarmID)
    {
        if (string.IsNullOrEmpty(fileSwarmID))
            throw new ArgumentException("Must not be empty.");

        // The table's file name is built from the ID's UTF-8 bytes passed through
        // Base32.GetString, behind a 'v2-' prefix.
        string fileSwarmIDEncoded = string.Format(CultureInfo.InvariantCulture, "v2-{0}", Base32.GetString(Encoding.UTF8.GetBytes(fileSwarmID)));

        storePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evsatia.NET", "FileSwarm", fileSwarmIDEncoded);
        // The lease guards a separate file beside the table, so the table itself can be deleted
        // while the lease is held.
        storeLock = new PathLease(storePath + ".lock");
    }

    string storePath;
    PathLease storeLock;

    /// <summary>
    /// Paths match ignoring case, so C:\Data\a.txt and c:\data\A.TXT are one entry.
    /// </summary>
    readonly static StringComparer pathComparer = StringComparer.InvariantCultureIgnoreCase;

    /// <summary>
    /// Maps the drive holding the file to a two-letter tag; any failure, or an unlisted type such
    /// as Unknown, leaves the fallback "hd".
    /// </summary>
    static string DescribeDrive(FileInfo file)
    {
        var driveType = DriveType.Unknown;
        string driveTypeID = "hd";

        try
        {
            DriveInfo drive = new(file.Directory.Root.FullName);
            driveType = drive.DriveType;

            switch (driveType)
            {
                case DriveType.CDRom:
                    driveTypeID = "cd";
                    break;

                case DriveType.Fixed:
                    driveTypeID = "fx";
                    break;

                case DriveType.Network:
                    driveTypeID = "nw";
                    break;

                case DriveType.NoRootDirectory:
                    driveTypeID = "nr";
                    break;

                case DriveType.Ram:
                    driveTypeID = "ra";
                    break;

                case DriveType.Removable:
                    driveTypeID = "rm";
                    break;
            }
        }
        catch
        {
        }

        return driveTypeID;
    }

    /// <summary>
    /// Reverses DescribeDrive for the listed tags; "hd" and any other text give default, which is
    /// DriveType.Unknown.
    /// </summary>
    static DriveType ParseDriveType(string id)
    {
        DriveType driveType;
        switch (id)
        {
            case "cd": driveType = DriveType.CDRom; break;
            case "fx": driveType = DriveType.Fixed; break;
            case "nw": driveType = DriveType.Network; break;
            case "nr": driveType = DriveType.NoRootDirectory; break;
            case "ra": driveType = DriveType.Ram; break;
            case "rm": driveType = DriveType.Removable; break;
            default: driveType = default; break;
        }
        return driveType;
    }

    public void AttachFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            throw new ArgumentException("Must not be empty.");

        var fileInfo = new FileInfo(filePath);
        // Stored and compared as a full path, so relative and absolute forms of one file match.
        string attachedFilePath = fileInfo.FullName;

        storeLock.Lock();
        try
        {
            // OpenOrCreate makes an empty table on the first attach; FileShare.None keeps other
            // handles out for the whole read-then-append.
            using var f = File.Open(storePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            var r = new System.IO.StreamReader(f);

            while (true)
            {
                string? line = r.ReadLine();
                if (line == null)
                    break;

                // Removed rows are skipped, so a detached path can be attached again as a fresh
                // row.
                if (line.StartsWith('#'))
                    continue;

                int tableRowSep = line.IndexOf('*');
                if (tableRowSep == -1)
                    continue;

                string existingFilePath = line[(tableRowSep + 1)..];

                if (pathComparer.Equals(existingFilePath, attachedFilePath))
                {
                    // The path is already listed, so no duplicate row is written, and the finally
                    // block still releases the lease.
                    return;
                }
            }

            // The reader has consumed the stream to its end, so writing through the same stream
            // appends a row such as "fx*C:\Data\a.txt".
            var w = new System.IO.StreamWriter(r.BaseStream);
            string driveType = DescribeDrive(fileInfo);
            w.Write(driveType);
            w.Write('*');
            w.WriteLine(attachedFilePath);
            // The writer is never disposed, so without Flush the row would stay in its buffer.
            w.Flush();
        }
        finally
        {
            storeLock.Unlock();
        }
    }

    public void DetachFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            throw new ArgumentException("Must not be empty.");

        storeLock.Lock();
        try
        {
            // No table means nothing is attached.
            if (!File.Exists(storePath))
                return;

            string detachedFilePath = new FileInfo(filePath).FullName;

            // Set only when the scan reaches the end without seeing any live row other than the
            // target.
            bool shouldClear = false;
            using (var f = File.Open(storePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // Line offsets come from this reader's position before each read, and they are
                // where the '#' marker is written.
                var r = new StreamReaderHolder(f);

                bool wasDetached = false;
                // True once a live row other than the target has been seen.
                bool moreLines = false;
                while (true)
                {
                    long position = -1;
                    if (!wasDetached)
                    {
                        position = r.GetPosition();
                    }

                    string? line = r.ReadLine();
                    if (line == null)
                    {
                        if (moreLines)
                            break;

                        shouldClear = true;
                        break;
                    }

                    if (line.StartsWith('#'))
                        continue;

                    // Any live row after the marked one shows the table is still in use, so
                    // scanning stops and the table is kept.
                    if (wasDetached)
                    {
                        break;
                    }

                    int tableRowSep = line.IndexOf('*');
                    if (tableRowSep == -1)
                    {
                        continue;
                    }

                    string existingFilePath = line[(tableRowSep + 1)..];

                    if (pathComparer.Equals(existingFilePath, detachedFilePath))
                    {
                        //  Clear the file path.
                        wasDetached = true;
                        long origin = f.Position;

                        // Marking overwrites the row's first byte, turning "fx*C:\a.txt" into
                        // "#x*C:\a.txt"; only the first matching row is marked.
                        f.Position = position;
                        f.WriteByte((byte)'#');

                        // An earlier live row already keeps the table, so nothing more needs
                        // reading.
                        if (moreLines)
                            break;

                        // Otherwise reading resumes where it left off to look for a later live
                        // row: with rows A then B, detaching A resumes and finds B; with A alone,
                        // shouldClear gets set.
                        f.Position = origin;
                    }
                    else
                    {
                        moreLines = true;
                    }
                }
            }

            // Deleted only after the using block has closed the table's stream.
            if (shouldClear)
            {
                File.Delete(storePath);
            }
        }
        finally
        {
            storeLock.Unlock();
        }
    }

    /// <summary>
    /// Iterator: the lease is taken when enumeration starts and released only when it finishes or
    /// the enumerator is disposed, so callers must end the enumeration before calling another
    /// locking member.
    /// </summary>
    IEnumerable<FileEntry> EnumerateEntries()
    {
        storeLock.Lock();
        try
        {
            if (File.Exists(storePath))
            {
                using var f = File.Open(storePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                var r = new System.IO.StreamReader(f);

                while (true)
                {
                    string? line = r.ReadLine();
                    if (line is null)
                        break;

                    if (line.StartsWith('#'))
                        continue;

                    // Rows without '*' are skipped; "rm*D:\x" splits into tag "rm" and path
                    // "D:\x".
                    if (line.IndexOf('*') is int i and not -1)
                    {
                        string driveTypeID = line[..i];
                        string path = line[(i + 1)..];
                        yield return new FileEntry { DriveType = ParseDriveType(driveTypeID), Path = path };
                    }
                }
            }
        }
        finally
        {
            storeLock.Unlock();
        }
    }

    /// <summary>
    /// Any stops at the first live row and disposes the enumerator, releasing the lease; the listed
    /// file need not exist on disk.
    /// </summary>
    public bool HasFiles
    {
        get
        {
            IEnumerable<FileEntry> files = EnumerateEntries();
            return files.Any();
        }
    }

    /// <summary>
    /// Byte length of the table, counting '#' rows, which stay until the table is deleted; 0 when
    /// there is no table.
    /// </summary>
    public long StorageSize
    {
        get
        {
            FileInfo file;

            storeLock.Lock();
            try
            {
                file = new FileInfo(storePath);
                if (!file.Exists)
                    return 0;

                return file.Length;
            }
            finally
            {
                storeLock.Unlock();
            }
        }
    }

    /// <summary>
    /// Deletes the table under the lease, dropping every row, live or removed.
    /// </summary>
    public void Clear()
    {
        storeLock.Lock();
        try
        {
            if (File.Exists(storePath))
            {
                File.Delete(storePath);
            }
        }
        finally
        {
            storeLock.Unlock();
        }
    }

    /// <summary>
    /// Lower ranks are processed first: fixed, RAM, removable and network, then other types at 500
    /// and Unknown, including the "hd" fallback, last at 1000.
    /// </summary>
    static int GetDriveRank(DriveType driveType)
    {
        switch (driveType)
        {
            case DriveType.Fixed:
                return 0;

            case DriveType.Ram:
                return 1;

            case DriveType.Removable:
                return 2;

            case DriveType.Network:
                return 3;

            case DriveType.NoRootDirectory:
            case DriveType.CDRom:
            default:
                return 500;

            case DriveType.Unknown:
                return 1000;
        }
    }

    /// <summary>
    /// Touches all files within a file swarm.
    /// </summary>
    /// <param name="options">
    /// A set of options affecting this file swarm operation or <c>null</c> to use the default settings.
    /// </param>
    public void TouchFiles(FileSwarmOperationOptions? options)
    {
        // Null means defaults: no count limit and AutoClear on.
        options ??= new FileSwarmOperationOptions();

        // Rows whose file has vanished are dropped before the limit is applied, so they never
        // count toward it.
        var files = EnumerateEntries().Where(x => File.Exists(x.Path));

        // Take keeps table order, so the earliest attached rows are chosen.
        if (options.FileCountLimit > 0)
            files = files.Take(options.FileCountLimit);

        // Materializing ends the enumeration and releases the lease before DetachFile or Clear
        // take it again, and it keeps the chosen set fixed while the table changes.
        files = files.ToList();

        if (options.AutoClear)
        {
            // The taken entries are removed from the list before any file is processed, so a failing
            // action does not leave them for a later run. When fewer than the limit were taken,
            // nothing beyond them is left and the whole list goes.
            if (options.FileCountLimit > 0 && files.Count() == options.FileCountLimit)
            {
                foreach (var file in files)
                    DetachFile(file.Path);
            }
            else
            {
                // Clear also drops rows of missing files, which the detach branch leaves in place.
                Clear();
            }
        }

        if (!files.Any())
            return;

        // OrderBy is stable, so after reversing, equal ranks run newest first: A(fx), B(rm), C(fx)
        // attached in that order run as C, A, B.
        files = files.Reverse();
        files = files.OrderBy(x => GetDriveRank(x.DriveType));

        if (options.CustomAction is Action<string> customAction)
        {
            foreach (var file in files)
            {
                try
                {
                    // Each failure is swallowed so the remaining paths still run, except
                    // exceptions that IsControlFlowException accepts, which propagate.
                    customAction(file.Path);
                }
                catch (Exception ex) when (!ex.IsControlFlowException())
                {
                }
            }
        }
        else
        {
            // One timestamp is taken so every touched file gets the same write time.
            var currentTime = DateTime.UtcNow;
            foreach (var file in files)
            {
                try
                {
                    var f = new FileInfo(file.Path);
                    // Checked again because the file may have gone since enumeration; any error on
                    // one file is ignored.
                    if (f.Exists)
                    {
                        f.LastWriteTimeUtc = currentTime;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
