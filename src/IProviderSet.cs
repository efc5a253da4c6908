/// <summary>
/// Returns primary, secondary and fallback ILicenseCheck2 providers.
/// </summary>
interface IProviderSet
{
    ILicenseCheck2 GetPrimaryProvider();
    ILicenseCheck2 GetSecondaryProvider();
    ILicenseCheck2 GetFallbackProvider();
}
