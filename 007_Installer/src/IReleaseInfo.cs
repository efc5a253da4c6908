interface IReleaseInfo
{
    string GetReleaseName();

    string GetReleaseNumber();

    /// <summary>
    /// Looks up an extra release attribute by name, beyond name and number.
    /// </summary>
    string GetProperty(string name);
}
