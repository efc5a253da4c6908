/// <summary>
/// The kind of image a PE file is: a library, or an application with a console or a window.
/// </summary>
enum ImageKind
{
    ConsoleApplication,
    WindowsApplication,
    Library
}
