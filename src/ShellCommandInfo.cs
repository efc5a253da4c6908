/// <summary>
/// A shell found by the shell locator: its installation directory, its executable and how the
/// executable was found.
/// </summary>
internal sealed class ShellCommandInfo : ManifestItem2
{
    public ShellCommandInfo(string directoryPath, string executablePath, LookupFlags flags)
    {
        DirectoryPath = directoryPath;
        ExecutablePath = executablePath;
        Flags = flags;
    }

    public string DirectoryPath { get; }

    public string ExecutablePath { get; }

    public LookupFlags Flags { get; }
}
