/*
 * Declares a disposable writer for a record-based archive. It opens from a path or loads from a
 * stream, adds, removes, seeks and skips records by index, writes parallel index arrays and raw
 * bytes, and flushes. Callers should dispose it when finished.
 */
using System;
using System.IO;

interface IArchiveWriter : IDisposable
{
    void LoadFromStream(Stream stream);
    /// <summary>
    /// data and extra are nullable, so a record may be added without payload bytes.
    /// </summary>
    int AddRecord(string name, Guid first, Guid second, Guid third, Guid fourth, byte[]? data, byte[]? extra);
    void WriteIndex(int offset, int count, int[] first, int[] second, int[] third, int[] fourth, int[] fifth);
    void RemoveRecord(int index);
    void Flush();
    void PushRecord(int index);
    void SeekRecord(int index);
    void AppendEntry(int index, string name, int offset, int length);
    bool TryBindEntry(string name, object? value, int index);
    void OpenArchive(string path);
    void ResizeIndex(int offset, int count, int capacity, int[] first, int[] second);
    void WriteBytes(byte[] data);
    void SkipRecord(int index);
    void RegisterKey(Guid id, uint flags, int index);
    void ReadHeader(out Guid id, out uint flags, out int index);
    void PushBytes(byte[] data);
    void PopBytes(byte[] data);
}
