/*
 * One parsed table row: decoded drive type and the stored path.
 */
using System.IO;

#nullable enable
sealed class FileEntry
{
    public DriveType DriveType { get; init; }
    public string Path { get; init; }
}
