/*
 * Abstracts file operations: opening a handle with a mode and access, copying, predicate-filtered
 * bulk copying, and returning a byte-sized file kind.
 */
using System.IO;

internal interface IFileSystem
{
	FileHandle2 Open(string path, FileMode mode, FileAccess access);

	void Copy(string sourcePath, string targetPath);

	void CopyAll(string sourcePath, string targetPath, ProcessOptions2 options, System.Predicate<string> filter);

	byte GetFileKind(string path);
}
