interface IReleaseInfo
{
    string GetReleaseName();

    string GetReleaseNumber();

    /// <summary>
    /// The full path of a file of the release, from its path relative to the release.
    /// </summary>
    string FilePath(string path);
}
