/*
 * Looks up entries of an open SharpZipLib ZipFile by path. GetSource returns null for a missing
 * entry, RequireFile turns that null into an IOException, and IsFile and IsDirectory return false
 * when no entry exists.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

sealed class ZipArchiveReader : ArchiveBase, FileHandle2, IDisposable
{
    /// <summary>
    /// The reader takes over the given ZipFile, and Dispose closes it.
    /// </summary>
    public ZipArchiveReader(ZipFile zip, string password)
    {
        m_Zip = zip;
        m_Password = password;
    }

    public void Dispose() => m_Zip.Close();
    ZipFile m_Zip;
    string m_Password;

    public IClock GetSource(string path)
    {
        var entry = m_Zip.GetEntry(path);
        if (entry == null)
            return null;
        // Each call builds a new entry wrapper and passes it this reader's ZipFile and password.
        return new ZipFileEntry(entry, m_Zip, m_Password);
    }

    public IClock RequireFile(string path)
    {
        var source = GetSource(path);
        if (source == null)
            throw new IOException(string.Format(PAL.Strings.FileNotFoundFormat, path));
        return source;
    }

    public bool IsFile(string path)
    {
        var entry = m_Zip.GetEntry(path);
        if (entry == null)
            return false;
        return entry.IsFile;
    }

    public bool IsDirectory(string path)
    {
        var entry = m_Zip.GetEntry(path);
        if (entry == null)
            return false;
        return entry.IsDirectory;
    }
}
