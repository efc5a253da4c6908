/// <summary>
/// An installed item that a locator reports.
/// </summary>
internal abstract class ManifestItem2
{
}
