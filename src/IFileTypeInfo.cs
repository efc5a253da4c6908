/*
 * COM-visible contract exposing a list of file extensions as a string array.
 */
using System.Runtime.InteropServices;

[ComVisible(true)]
public interface IFileTypeInfo
{
    string[] FileExtensions { get; }
}
