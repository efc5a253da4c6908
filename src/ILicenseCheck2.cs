/// <summary>
/// Answers whether a check passes, as a plain bool.
/// </summary>
internal interface ILicenseCheck2
{
	bool IsValid();
}
