/// <summary>
/// Writes, removes and saves licenses, optionally by revision or path, through a key-value target.
/// </summary>
interface ILicenseWriter : IDisposalMarker
{
    IKeyValueWriter? Target { get; }

    void Save();
    void WriteLicense(string license);
    void SaveAs(string path);
    void RemoveLicense(string license);
    void WriteLicenseWithRevision(string license, int revision);
}
